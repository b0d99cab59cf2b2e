/*
 * Drives the bonus minigames that open when the waste's top card is dragged onto the radical
 * stack, and checks each game's play and the return to the table. BonusTest stores the dropped
 * card object in player, its starting id in firstId, and the loaded scene name in game. Swapped
 * and Back read those fields, so StartBonus, or StartTable followed by DropOnRadical, must run
 * first. Each test steers its game frame by frame through Play commands, counts its static events,
 * and ends with Back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace Tests
{
    /// <summary>A card dropped on the radical stack, the bonus game it loads, and the way back.</summary>
    public abstract class BonusTest : TableTest
    {
        /// <summary>
        /// The same object is tracked even after a game trades its identity, so Back can demand
        /// that object on top of the waste again.
        /// </summary>
        protected Card player;
        protected int firstId;
        /// <summary>
        /// Back waits until no loaded scene has this name; a test that skips StartBonus sets it
        /// from the quote text.
        /// </summary>
        protected string game;

        /// <summary>Drags the waste's top card onto the radical stack, without waiting for the slide.</summary>
        protected void DropOnRadical()
        {
            // StartTable sets DrawThree to 0 unless told otherwise, so this click turns one card
            // onto the waste, and Settle waits out its slide.
            Click(stock.transform.position);
            Settle();
            // Past the double click, which would put an ace up.
            Play("wait 0.5");
            player = Top(waste);
            firstId = player.Id;
            // This is a drag: press on the card, move to the radical stack in one frame, and
            // release. No Settle follows, so the caller can watch the scene change begin.
            MoveTo(player.transform.position);
            Play("button Fire1 down");
            MoveTo(radical.transform.position);
            Play("button Fire1 up");
        }

        /// <summary>Every game unlocked, all but this one switched off; the game loads behind its quote.</summary>
        protected void StartBonus(string scene, Dictionary<Settings.Setting, float> settings = null)
        {
            game = scene;
            settings = settings ?? new Dictionary<Settings.Setting, float>();
            settings[Settings.Setting.Wins] = 10;
            StartTable(settings);
            // IndexOf gives -1 for an unknown name. C# keeps only the low five bits of a shift
            // count, so 1 << -1 is int.MinValue, and the mask then keeps all ten bits set.
            int index = Array.IndexOf(Assets.MiniGames.gameScenes, scene);
            // For example, with index 3, 1 << 3 is 8 and 1023 & ~8 is 1015. Every bit of the low
            // ten is set except the chosen game's, and the value is stored as a float.
            Settings.SetSetting(Settings.Setting.MinigameMask, (float)(1023 & ~(1 << index)));
            DropOnRadical();
            // The scene name can be listed before its Minigame exists, so both checks are needed.
            // The 8 seconds also cover the quote that plays first.
            WaitFor(() => SceneNames().Contains(scene) && Find<Minigame>() != null, 8f);
            Play("wait 0.7");
        }

        /// <summary>
        /// Games change a card by trading ids, as Give does, so only the Id differs on the same
        /// object.
        /// </summary>
        protected bool Swapped() { return player.Id != firstId; }

        /// <summary>The game has ended: the table shows again with the player's card on the waste.</summary>
        protected void Back(float seconds = 10f)
        {
            // Three things must hold together: the game scene is gone, the very same card object
            // is on top of the waste, and the pointer holds no locks.
            WaitFor(() => !SceneNames().Contains(game) && Top(waste) == player && Settled(), seconds);
            Assert.True(table.isActiveAndEnabled && Field<GameObject>(table, "table").activeSelf);
            NoErrors();
        }
    }

    public class BonusTests : BonusTest
    {
        [Fact]
        public void ACardOnTheRadicalStackLoadsAnEligibleGameAndItsEndBringsTheTableBack()
        {
            StartTable(new Dictionary<Settings.Setting, float> { [Settings.Setting.Wins] = 1 });
            // The asserts below treat the first four scene names as the pool at one win. They
            // expect index 1, whose bit mask 2 sets, never to be drawn.
            string[] eligible = Assets.MiniGames.gameScenes.Take(4).ToArray();
            Settings.SetSetting(Settings.Setting.MinigameMask, 2f);
            TMP_Text caption = Find<CaptionText>().GetComponent<TMP_Text>();
            DropOnRadical();
            WaitFor(() => SceneNames().Contains("Quote") && Find<Quote>().GetComponentInChildren<TMP_Text>().text.Length > 0, 3f);
            Assert.False(Field<GameObject>(table, "table").activeSelf);
            string[] quote = Find<Quote>().GetComponentsInChildren<TMP_Text>().Select(t => t.text).ToArray();
            Assert.Equal("Let's play", quote[0]);
            Assert.Contains(quote[1], eligible);
            Assert.NotEqual(eligible[1], quote[1]);
            Assert.Equal("Let's play " + quote[1], caption.text);
            // StartBonus is not used here, so game is taken from the second quote line.
            game = quote[1];
            WaitFor(() => SceneNames().Contains(game) && Find<Minigame>() != null, 6f);
            Assert.Same(player, Find<Minigame>().Card);
            Play("wait 0.7");
            Find<Minigame>().EndGame();
            Back();
        }

        [Fact]
        public void LeavingABonusGameForTitleRunsOneNavigationAtATime()
        {
            StartBonus("Mines");
            Play("key T", "wait 0.3", "key T");
            WaitFor(() => Find<TitleScreen>() != null, 3f);
            TitleScreen title = Find<TitleScreen>();
            // Unity's overloaded equality makes a destroyed object equal null. A second navigation
            // that reloaded Title would therefore fail the check below after these 3 seconds.
            Play("wait 3");
            Assert.True(title != null);
            Assert.Equal(new[] { "Main", "Title" }, SceneNames());
            NoErrors();
        }

        [Fact]
        public void WithEveryGameSwitchedOffTheGameEndsAtOnce()
        {
            StartTable();
            // Mask 7 sets bits 0 to 2 with no Wins stored. The test expects the drop to start no
            // quote and to leave the card on the waste.
            Settings.SetSetting(Settings.Setting.MinigameMask, 7f);
            DropOnRadical();
            Play("wait 1");
            Assert.DoesNotContain("Quote", SceneNames());
            Assert.Same(player, Top(waste));
            Assert.True(Settled());
            NoErrors();
        }

        [Fact]
        public void BouncerBouncesTheCardAndEndsWhenItFalls()
        {
            StartBonus("Bouncer");
            Transform bouncer = Find<Bouncer>().transform;
            Transform hitter = Find<PaddleControl>().transform;
            int hits = 0;
            global::Bouncer.OnHit += () => hits++;
            // Each frame the hitter is sent toward the bouncer's x, using the gap divided by 0.4
            // as the mouse axis. The loop ends at two hits or after 400 frames.
            for (int i = 0; i < 400 && hits < 2; i++)
                Play(string.Format(System.Globalization.CultureInfo.InvariantCulture, "mouse {0} 0", (bouncer.position.x - hitter.position.x) / 0.4f));
            Assert.Equal(2, hits);
            Assert.True(Swapped());
            Assert.Same(player.transform.parent, bouncer);
            Play("mouse 15 0");
            Back();
        }

        /// <summary>
        /// The invariant culture keeps '.' as the decimal mark whatever the locale, because the
        /// command text is parsed.
        /// </summary>
        static string Mouse(float x, float y)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "mouse {0} {1}", x, y);
        }

        [Fact]
        public void PongBallsBreakBricksSwapTheCardAndTheLastLostEndsTheGame()
        {
            StartBonus("Pong");
            Transform paddle = Find<PaddleControl>().transform;
            int cardHits = 0, breaks = 0;
            ArenaCard.OnCardHit += c => cardHits++;
            Brick.OnBreak += p => breaks++;
            for (int i = 0; i < 6000 && (cardHits == 0 || breaks == 0); i++)
            {
                // Follows the ball with the smallest x. FirstOrDefault gives null when no ball
                // exists, and the paddle then gets a zero axis.
                PongBall ball = Object.FindObjectsOfType<PongBall>().OrderBy(b => b.transform.position.x).FirstOrDefault();
                Play(Mouse(0, ball == null ? 0 : (ball.transform.position.y - paddle.position.y) / 0.4f));
            }
            Assert.True(Swapped());
            Assert.True(breaks > 0);
            int lost = 0;
            for (int i = 0; i < 6000 && SceneNames().Contains("Pong"); i++)
            {
                PongBall ball = Object.FindObjectsOfType<PongBall>().OrderBy(b => b.transform.position.x).FirstOrDefault();
                // Now the paddle is pushed away from the ball: by -20 when the ball is above y 0
                // or absent, by 20 otherwise. Balls are lost until the scene unloads, and the last
                // Balls value read is kept.
                Play(Mouse(0, ball == null || ball.transform.position.y > 0 ? -20 : 20));
                lost = Mathf.RoundToInt(Settings.CheckSetting(Settings.Setting.Balls));
            }
            Back();
            Assert.True(lost >= 1);
            // Each line of the leaderboard file holds a board, a player name and a value,
            // separated by tabs. ACE is the name StartReturning saves.
            Assert.Contains("Balls\tACE\t" + lost, System.IO.File.ReadAllText(System.IO.Path.Combine(SaveFolder, "steam_leaderboards.txt")));
        }

        [Fact]
        public void BaseballPitchesAHitCardShowsAFittingCardAndThreeStrikesEnd()
        {
            StartBonus("Baseball");
            TMP_Text strikes = Field<TMP_Text>(Find<global::Baseball>(), "strikeText");
            WaitFor(() => Object.FindObjectsOfType<Rigidbody2D>().Any(b => b.name == "Ball(Clone)"), 4f);
            Play("button Fire1");
            Rigidbody2D ball = Object.FindObjectsOfType<Rigidbody2D>().First(b => b.name == "Ball(Clone)");
            BaseballCard hit = Object.FindObjectsOfType<BaseballCard>().First(c => !c.Card.Revealed);
            // Putting the ball on a face-down card makes the hit land without aiming the swing.
            ball.transform.position = hit.transform.position;
            Play("wait 0.5");
            Assert.True(Swapped());
            Assert.True(hit.Card.Revealed);
            Assert.Equal(player.Id, hit.Card.Id);
            Assert.True(Find<Minigame>().CheckCard());
            Assert.All(Object.FindObjectsOfType<BaseballCard>().Where(c => c != hit), c => Assert.False(c.Card.Revealed));
            WaitFor(() => strikes.text == "XXX", 12f);
            Back(6f);
        }

        [Fact]
        public void ClawDropsClosesRaisesAndCarriesAndAToyInTheChuteEnds()
        {
            StartBonus("Claw");
            Assert.Equal(20, Object.FindObjectsOfType<ClawGameCard>().Length);
            ClawMech claw = Find<ClawMech>();
            SpringJoint2D link = claw.GetComponentInChildren<SpringJoint2D>();
            HingeJoint2D arm = claw.GetComponentInChildren<HingeJoint2D>();
            Play("button Fire1");
            // The spring link's distance traces the claw. It grows to 2, the arm motor comes on,
            // and the distance falls back to 0.3. The claw then travels to x -5.5, and the motor
            // turns off.
            WaitFor(() => link.distance >= 2f, 4f);
            Assert.False(arm.useMotor);
            WaitFor(() => arm.useMotor, 1.5f);
            WaitFor(() => link.distance <= 0.3f, 6f);
            WaitFor(() => claw.transform.position.x <= -5.5f, 12f);
            WaitFor(() => !arm.useMotor, 0.5f);
            List<string> said = new List<string>();
            RobotTTS.onGlobalSpeakStart += (p, text) => said.Add(text);
            ClawGameCard toy = Object.FindObjectsOfType<ClawGameCard>().First(t => Find<Minigame>().AvalableCards.Any(c => c.Id == t.Id));
            int id = toy.Id;
            // Moving a prize toy onto the chute's trigger lands it there without carrying it.
            toy.transform.position = Find<ClawGameWin>().transform.position;
            Play("wait 0.1");
            Assert.Equal(id, player.Id);
            Assert.NotEmpty(said);
            Back();
        }

        [Fact]
        public void FishingHooksTheCardInThePullWindowAfterAMiss()
        {
            StartBonus("Fishing");
            Transform bobber = Field<Transform>(Find<FishingRod>(), "bobber");
            Play("button Fire1", "wait 0.1");
            // 0.1 s after this first, missed cast the bobber sits 5 above its rest height of -1. A
            // second later it is back at -1.
            Assert.Equal(-1f + 5f, bobber.localPosition.y, 3);
            Play("wait 1");
            Assert.Equal(-1f, bobber.localPosition.y, 3);
            bool pulled = false;
            FishingRod.OnPullAudio += () => pulled = true;
            WaitFor(() => pulled, 20f);
            Play("button Fire1");
            Assert.True(Swapped());
            Assert.Same(Field<Transform>(Find<FishingRod>(), "hook"), player.transform.parent);
            Back(6f);
        }

        [Fact]
        public void FlappyFlapsThroughAGapSwapsAndEndsOnACrash()
        {
            StartBonus("Flappy");
            Rigidbody2D bird = Find<Flapper>().GetComponent<Rigidbody2D>();
            Play("wait 1");
            Assert.Equal(0f, bird.transform.position.y, 3);
            int passed = 0;
            Flapper.OnCollide += pass => passed += pass ? 1 : 0;
            for (int i = 0; i < 2000 && passed == 0; i++)
            {
                FlappyObstacle next = Object.FindObjectsOfType<FlappyObstacle>().OrderBy(o => o.transform.position.x).FirstOrDefault(o => o.transform.position.x > bird.transform.position.x - 0.6f);
                float target = next == null ? 0 : next.transform.position.y;
                // Flap on the first frame, or when the bird is more than 0.2 below the next
                // obstacle's y and not rising; otherwise pass 0.02 s. Input stops at the first
                // pass, so the bird then crashes.
                Play(i == 0 || (bird.transform.position.y < target - 0.2f && bird.velocity.y <= 0) ? "button Fire1" : "wait 0.02");
            }
            Assert.Equal(1, passed);
            Assert.True(Swapped());
            Back(8f);
        }

        [Fact]
        public void MatchShowsFortyCardsAMismatchFlipsBackAndAPairSwapsAndEnds()
        {
            StartBonus("Match");
            WaitFor(() => Object.FindObjectsOfType<Card>().Count(c => c.transform.parent == Find<MatchGame>().transform) == 40, 8f);
            MatchGameMouse mouse = Find<MatchGameMouse>();
            WaitFor(() => !mouse.Locked, 3f);
            Card[] cards = Object.FindObjectsOfType<Card>().Where(c => c.transform.parent == Find<MatchGame>().transform).ToArray();
            int flashes = 0;
            MatchGame.OnRequsetFlash += () => flashes++;
            // a and b have different ids and neither holds the player's id, so picking both is a
            // mismatch: they flip back with one flash.
            Card a = cards.First(c => c.Id != player.Id);
            Card b = cards.First(c => c.Id != a.Id && c.Id != player.Id);
            Pick(mouse, a);
            Pick(mouse, b);
            Play("wait 1");
            Assert.True(a.Revealed && b.Revealed);
            WaitFor(() => !mouse.Locked, 2f);
            Assert.False(a.Revealed || b.Revealed);
            Assert.Equal(1, flashes);

            Card[] pair = cards.Where(c => c.Id == a.Id).ToArray();
            Pick(mouse, pair[0]);
            Pick(mouse, pair[1]);
            Play("wait 1.6");
            Assert.Equal(a.Id, player.Id);
            Back();
        }

        void Pick(MatchGameMouse mouse, Card c)
        {
            MoveTo(c.transform.position, mouse);
            Play("button Fire1");
        }

        [Fact]
        public void PachinkoFiresHitsPaysBanksAndEndsWithNoBallsLeft()
        {
            StartBonus("Pachinko");
            global::Pachinko pachinko = Find<global::Pachinko>();
            PachinkoGate gate = Find<PachinkoGate>();
            Transform door = Field<Transform[]>(gate, "doors")[0];
            Input.Press("Fire1");
            // Fire1 is held across frames until the payout reaches 12. By then the first door must
            // stand at 135 degrees.
            WaitFor(() => Field<int>(pachinko, "Payout") >= 12, 10f);
            Assert.True(Swapped());
            Assert.Equal(135f, door.rotation.eulerAngles.z, 1);
            Assert.True(Field<TMP_Text>(pachinko, "Header").gameObject.activeSelf);
            Input.Release("Fire1");
            int balls = Field<int>(pachinko, "BallCount"), payout = Field<int>(pachinko, "Payout");
            Play("button Fire2");
            Assert.Equal(balls + payout, Field<int>(pachinko, "BallCount"));
            // Euler angles are read in 0 to 360, so a closed door reads below 50.
            WaitFor(() => door.rotation.eulerAngles.z < 50f, 9f);
            WaitFor(() => Field<Spin[]>(pachinko, "spinners").All(s => s.On), 0.5f);
            Input.Press("Fire1");
            WaitFor(() => Field<int>(pachinko, "BallCount") == 0, 30f);
            Input.Release("Fire1");
            Back(6f);
        }
    }
}
