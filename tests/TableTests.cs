/*
 * Plays the solitaire table with the pointer and checks its rules. TableTest starts a returning
 * player, presses Fire1 on Title, reads the table's private stacks, and waits until the deal
 * leaves 24 cards in the stock with no pointer locks. Its helpers move the pointer in mouse-axis
 * units, report whether slides have settled, and use Give to trade card identities, so a test can
 * build any position on the dealt table.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>A returning player at the dealt table, and the pointer that plays it.</summary>
    public abstract class TableTest : GameTest
    {
        protected Table table;
        protected CardMouse mouse;
        /// <summary>
        /// StartTable fills these from the table's private fields, except radical, which is found
        /// by name.
        /// </summary>
        protected CardStack[] columns, aces;
        protected CardStack stock, waste, radical;

        /// <summary>A returning player presses Fire1 on Title; the deal ends.</summary>
        protected void StartTable(Dictionary<Settings.Setting, float> settings = null)
        {
            settings = settings ?? new Dictionary<Settings.Setting, float>();
            // Draws take one card unless the caller chose otherwise, which the draw counts in the
            // tests rely on.
            if (!settings.ContainsKey(Settings.Setting.DrawThree)) settings[Settings.Setting.DrawThree] = 0;
            StartReturning(settings);
            Play("button Fire1");
            WaitFor(() => Find<Table>() != null, 3f);
            table = Find<Table>();
            mouse = Find<CardMouse>();
            columns = Field<CardStack[]>(table, "columns");
            aces = Field<CardStack[]>(table, "aces");
            stock = Field<CardStack>(table, "deckBottom");
            waste = Field<CardStack>(table, "deckTop");
            radical = Object.FindObjectsOfType<CardStack>().Single(s => s.name == "Radical");
            // 52 cards minus the 28 dealt to the columns (1 + 2 + ... + 7) leave 24 in the stock.
            WaitFor(() => stock.CardCount == 24 && Settled(), 10f);
        }

        /// <summary>
        /// A lock count of zero on CardMouse is taken to mean no slide or deal is holding the
        /// pointer.
        /// </summary>
        protected bool Settled() { return Field<int>(mouse, "locks") == 0; }

        protected void Settle() { WaitFor(Settled, 5f); }

        /// <summary>
        /// The last child card is the top; the result is null for an empty stack.
        /// </summary>
        protected static Card Top(CardStack s) { return s.GetComponentsInChildren<Card>().LastOrDefault(); }

        /// <summary>Moves the pointer (the table's, unless another is given) there with the mouse axes, one frame.</summary>
        protected void MoveTo(Vector3 target, Component pointer = null)
        {
            // step is how far one unit of mouse axis moves the pointer in a frame. The gap divided
            // by step is the axis value that closes the gap in one frame; for example, a gap of 2
            // with a step of 0.4 sends 5.
            float step = Engine.FrameSeconds * Settings.CheckSetting(Settings.Setting.MouseSense);
            Vector3 d = target - (pointer ?? mouse).transform.position;
            Play(string.Format(System.Globalization.CultureInfo.InvariantCulture, "mouse {0} {1}", d.x / step, d.y / step));
        }

        protected void Click(Vector3 at)
        {
            MoveTo(at);
            Play("button Fire1");
        }

        /// <summary>Fire1 down on one place, up on another.</summary>
        protected void Drag(Vector3 from, Vector3 to)
        {
            MoveTo(from);
            Play("button Fire1 down");
            MoveTo(to);
            Play("button Fire1 up");
            Settle();
        }

        /// <summary>Gives a card another identity by trading it with the card that holds it, as the bonus games do.</summary>
        protected static Card Give(Card c, int id)
        {
            // Single throws unless exactly one deck card has the id.
            Card other = Assets.StaticDeck.Deck.Single(d => d.Id == id);
            // Face-up states are saved and restored, so only the ids trade. The card that held the
            // id takes the old one, so each id stays on one card.
            bool shown = c.Revealed, otherShown = other.Revealed;
            other.Initialze(c.Id);
            c.Initialze(id);
            c.Reveal(shown);
            other.Reveal(otherShown);
            return c;
        }
    }

    /// <summary>Jobs 4 to 8 and the unlock part of 25 on the GamePlay table, played with the pointer.</summary>
    public class TableTests : TableTest
    {
        [Fact]
        public void TheDealLaysOutSevenColumnsAndTheStock()
        {
            StartTable();
            for (int i = 0; i < 7; i++)
            {
                Card[] cards = columns[i].GetComponentsInChildren<Card>();
                // Column i holds i + 1 cards, and only its last card is face up.
                Assert.Equal(i + 1, columns[i].CardCount);
                Assert.True(cards.Last().Revealed);
                Assert.All(cards.Take(i), c => Assert.False(c.Revealed));
            }
            Assert.All(stock.GetComponentsInChildren<Card>(), c => Assert.False(c.Revealed));
            Assert.Equal(0, waste.CardCount);
            Assert.Equal(52, Assets.StaticDeck.Deck.Select(c => c.Id).Distinct().Count());
            Assert.Equal(1f, Settings.CheckSetting(Settings.Setting.Games));
            NoErrors();
        }

        [Fact]
        public void DrawOneThenThreeAndRecycleTheWaste()
        {
            StartTable();
            Card first = Top(stock);
            Click(stock.transform.position);
            Settle();
            Assert.Equal(1, waste.CardCount);
            Assert.Same(first, Top(waste));
            Assert.True(first.Revealed);

            // D switches to drawing three, so the next click brings the waste to 1 + 3 = 4.
            Play("key D");
            Click(stock.transform.position);
            Settle();
            Assert.Equal(4, waste.CardCount);
            Assert.All(waste.GetComponentsInChildren<Card>(), c => Assert.True(c.Revealed));

            // The stock now holds 24 - 4 = 20. Six draws of three take 18 and the seventh takes
            // the last 2, leaving 24 on the waste.
            for (int i = 0; i < 7; i++)
            {
                Click(stock.transform.position);
                Settle();
            }
            Assert.Equal(0, stock.CardCount);
            Assert.Equal(24, waste.CardCount);
            // Clicking the empty stock turns the whole waste back face down, with the first drawn
            // card on top again.
            Click(stock.transform.position);
            Settle();
            Assert.Equal(24, stock.CardCount);
            Assert.Equal(0, waste.CardCount);
            Assert.All(stock.GetComponentsInChildren<Card>(), c => Assert.False(c.Revealed));
            Assert.Same(first, Top(stock));
            NoErrors();
        }

        [Fact]
        public void MovesFollowTheColumnAndFoundationRulesAndStickyMouse()
        {
            StartTable(new Dictionary<Settings.Setting, float> { [Settings.Setting.Hints] = 0 });
            // Ids 20 and 6 go to the tops of columns 5 and 1, so that seven can be dragged onto
            // eight. Column 5 then goes from 6 to 7 cards, and the card under seven turns up.
            Card eight = Give(Top(columns[5]), 13 + 7);
            Card seven = Give(Top(columns[1]), 6);
            Card under = columns[1].GetComponentsInChildren<Card>()[0];
            List<string> spoken = new List<string>();
            RobotTTS.onGlobalSpeak += ph => spoken.Add(ph);
            Drag(seven.transform.position, eight.transform.position);
            Assert.Equal(7, columns[5].CardCount);
            Assert.Same(columns[5], seven.Stack);
            WaitFor(() => under.Revealed, 1f);
            AudioSource[] channels = Find<Audio>().GetComponentsInChildren<AudioSource>();
            // Channel 0 holds the music. The other channels are compared by clip name, with
            // trailing 0 and 1 digits trimmed and the names sorted.
            Assert.Equal("music", channels[0].clip.name);
            // Four sounds on three effect channels: the pick-up's was the first cut off.
            Assert.Equal(new[] { "cardFlip", "cardPlace", "cardReturn" }, channels.Skip(1).Select(c => c.clip.name.TrimEnd('0', '1')).OrderBy(n => n));
            WaitFor(() => spoken.Contains("uh") && spoken.Contains("v"), 2f);

            Card king = Give(Top(columns[4]), 51);
            // Id 51 on an empty foundation is refused and stays in column 4. Id 26 is taken, and
            // 27 then goes onto it.
            Drag(king.transform.position, aces[1].transform.position);
            Assert.Same(columns[4], king.Stack);
            Assert.Equal(0, aces[1].CardCount);

            Card ace = Give(Top(columns[2]), 26);
            Drag(ace.transform.position, aces[0].transform.position);
            Assert.Same(aces[0], ace.Stack);
            Card two = Give(Top(columns[3]), 27);
            Drag(two.transform.position, aces[0].transform.position);
            Assert.Equal(2, aces[0].CardCount);

            // M turns on sticky mouse. A click picks the card up, the card tracks the pointer's
            // position exactly, and a later click puts it down on the seven.
            Play("key M");
            Card six = Give(Top(columns[6]), 13 + 5);
            Click(six.transform.position);
            MoveTo(seven.transform.position);
            Assert.Equal(six.transform.position, mouse.transform.position);
            Play("wait 0.5", "button Fire1");
            Settle();
            Assert.Same(columns[5], six.Stack);
            NoErrors();
        }

        [Fact]
        public void DoubleClickAutoPlayTheCompleteMessageAndHints()
        {
            StartTable(new Dictionary<Settings.Setting, float> { [Settings.Setting.Hints] = 1 });
            TMP_Text complete = Field<TMP_Text>(table, "completeMsg");
            Card ace = Give(Top(columns[0]), 0);
            Card two = Give(Top(columns[1]), 1);
            Card three = Give(Top(columns[2]), 2);
            Card four = Give(Top(columns[3]), 13 + 3);
            Give(Top(columns[4]), 4);
            // Kings on the last two columns, so only column 4 takes the four.
            Give(Top(columns[5]), 12);
            Give(Top(columns[6]), 25);
            Click(stock.transform.position);
            WaitFor(() => complete.gameObject.activeSelf, 1f);
            Assert.Equal("RIGHT CLICK TO PUT UP THE CARDS", complete.text);

            MoveTo(ace.transform.position);
            // Two clicks 0.05 s apart count as a double click, which sends the ace up.
            Play("button Fire1", "wait 0.05", "button Fire1");
            Settle();
            Assert.Same(aces[0], ace.Stack);

            MoveTo(four.transform.position);
            Play("button Fire1 down");
            // The hint arrows of the seven columns and four foundations are checked together.
            // While the four is held only Column4Hint shows, and all hide once it is released.
            GameObject[] arrows = columns.Concat(aces).Select(a => Field<GameObject>(a, "hintArrow")).ToArray();
            Assert.Equal(new[] { "Column4Hint" }, arrows.Where(a => a.activeSelf).Select(a => a.name));
            Play("button Fire1 up");
            Settle();
            Assert.All(arrows, a => Assert.False(a.activeSelf));

            Play("button Fire2");
            WaitFor(() => two.Stack == aces[0] && three.Stack == aces[0] && Settled(), 5f);
            NoErrors();
        }

        [Fact]
        public void ClearingTheLastColumnWinsSavesAndReturnsToTitle()
        {
            StartTable();
            foreach (CardStack column in columns)
                for (Card c = column.RemoveTopCard(); c != null; c = column.RemoveTopCard()) stock.AddCard(c);
            Settle();
            Card ace = Give(stock.RemoveTopCard(), 39);
            columns[0].AddCard(ace);
            ace.Reveal(true);
            Settle();
            List<string> said = new List<string>();
            RobotTTS.onGlobalSpeakStart += (p, text) => said.Add(text);
            MoveTo(ace.transform.position);
            Play("button Fire1", "wait 0.05", "button Fire1", "wait 0.5");
            Assert.Same(aces[0], ace.Stack);
            Assert.Equal(1f, Settings.CheckSetting(Settings.Setting.Wins));
            Assert.Contains("Good job ACE You won. Thank you for playing radical solitaire", said);
            Assert.True(Find<Audio>().GetComponentsInChildren<AudioSource>()[0].isPlaying);
            Play("wait 1");
            // A second after the win the card's parent has a Rigidbody2D, and the card has dropped
            // more than 0.5 below the top row.
            Assert.NotNull(ace.transform.parent.GetComponent<Rigidbody2D>());
            Assert.True(ace.transform.position.y < GamePlayScene.TopRowY - 0.5f);
            WaitFor(() => SceneNames().Contains("Title"), 8f);
            Assert.DoesNotContain("GamePlay", SceneNames());
            NoErrors();
        }

        [Fact]
        public void ARiseInUnlockedGamesNamesTheNewestSpeaksItAndFlashes()
        {
            StartTable(new Dictionary<Settings.Setting, float> { [Settings.Setting.Flashing] = 1 });
            TMP_Text text = Field<TMP_Text>(Find<GameUnlockDisplay>(), "text");
            TMP_Text caption = Find<CaptionText>().GetComponent<TMP_Text>();
            int flashes = 0;
            GameUnlockDisplay.OnUnlockFX += () => flashes++;
            // Raising Time and Wins unlocks one more game; the display names the fifth entry of
            // the current order.
            Settings.SetSetting(Settings.Setting.Time, 0.5f);
            Settings.SetSetting(Settings.Setting.Wins, 2f);
            WaitFor(() => text.gameObject.activeSelf, 31f);
            Assert.Equal(Assets.MiniGames.gameScenes[4] + " UNLOCKED", text.text);
            WaitFor(() => caption.text == text.text, 1f);
            // No flash happens while the text shows; exactly one happens once it hides.
            Assert.Equal(0, flashes);
            WaitFor(() => !text.gameObject.activeSelf, 6f);
            Assert.Equal(1, flashes);
            NoErrors();
        }
    }

    /// <summary>The rules the table rests on: what a stack takes, its layout, and the pointer's locks.</summary>
    public class TableRuleTests : TableTest
    {
        [Fact]
        public void StacksTakeKingsOnEmptyColumnsAlternateColoursAndSuitsUpwards()
        {
            StartTable();
            // Column 0 is emptied. It takes id 12 but refuses 11 in its place.
            foreach (Card c in columns[0].GetComponentsInChildren<Card>()) columns[0].RemoveCard(c);
            Card card = Give(Top(columns[6]), 12);
            Assert.True(columns[0].Accepts(card));
            Give(card, 11);
            Assert.False(columns[0].Accepts(card));

            Card top = Give(Top(columns[1]), 13 + 9);
            // With id 22 on top of column 1, 13 * 2 + 8 = 34 is taken, while 13 * 3 + 8 = 47 and 7
            // are refused.
            Assert.True(columns[1].Accepts(Give(card, 13 * 2 + 8)));
            Assert.False(columns[1].Accepts(Give(card, 13 * 3 + 8)));
            Assert.False(columns[1].Accepts(Give(card, 8 - 1)));

            // An empty foundation takes 13 but not 14. Once 13 is added it takes 14, but not 1 or
            // 22.
            Assert.True(aces[0].Accepts(Give(card, 13)));
            Assert.False(aces[0].Accepts(Give(card, 14)));
            aces[0].AddCard(Give(Top(columns[2]), 13));
            Settle();
            Assert.True(aces[0].Accepts(Give(card, 14)));
            Assert.False(aces[0].Accepts(Give(card, 1)));
            Assert.False(aces[0].Accepts(top));
            Card two = Give(Top(columns[5]), 14);
            Card ace = Give(Top(columns[4]), 0);
            // Ace 0 dragged onto 14 in column 5 stays there, so 14 is now covered and the
            // foundation refuses it.
            Drag(ace.transform.position, two.transform.position);
            Assert.Same(columns[5], ace.Stack);
            Assert.False(aces[0].Accepts(two));

            Click(stock.transform.position);
            Settle();
            // The radical stack takes the waste's top card but not a card that sits in a column.
            Assert.True(radical.Accepts(Top(waste)));
            Assert.False(radical.Accepts(card));
            NoErrors();
        }

        [Fact]
        public void LayoutFansFaceUpCardsAndTurnsUpTheNewTop()
        {
            StartTable();
            Card[] cards = columns[6].GetComponentsInChildren<Card>();
            // A card that follows face-down cards sits at a local offset of (0.01, -0.05, -0.01).
            // Once the card below turns up, Layout puts the next card at (0, -0.5, -0.01).
            Assert.Equal(new Vector3(0.01f, -0.05f, -0.01f), cards[3].transform.localPosition);
            cards[5].Reveal(true);
            columns[6].Layout();
            Assert.Equal(new Vector3(0, -0.5f, -0.01f), cards[6].transform.localPosition);
            Assert.Equal(new Vector3(0.01f, -0.05f, -0.01f), cards[5].transform.localPosition);
            // RemoveTopCard returns the top card and leaves the new top face up.
            Assert.Same(cards[6], columns[6].RemoveTopCard());
            Assert.True(cards[5].Revealed);
            stock.Layout();
            Assert.False(Top(stock).Revealed);
            Assert.Equal(new Vector3(0.02f, 0.01f, -0.01f), Top(stock).transform.localPosition);
            NoErrors();
        }

        [Fact]
        public void ThePointerWaitsForSlidesAndDealsAndEscapePausesOnlyARunningGame()
        {
            StartTable();
            MoveTo(stock.transform.position);
            Play("button Fire1");
            // The first click draws a card and locks the pointer. The second click arrives during
            // the slide and is ignored, so the waste holds one card.
            Assert.False(Settled());
            Play("button Fire1");
            Settle();
            Assert.Equal(1, waste.CardCount);
            Play("button Fire1");
            Settle();
            Assert.Equal(2, waste.CardCount);

            // Escape pauses the game, a second Escape keeps the pause, and F1 resumes.
            Play("key Escape");
            Assert.Equal(0f, Time.timeScale);
            Play("key Escape");
            Assert.Equal(0f, Time.timeScale);
            Play("key F1");
            Assert.Equal(1f, Time.timeScale);
            NoErrors();
        }
    }
}
