using System.Collections.Generic;
using TMPro;
using UnityEngine;
using static Host.Kit;

namespace Host
{
    /// <summary>
    /// The ten bonus games of the MiniGames list. Each scene holds the game's controller with
    /// Minigame and Navigator on its root, and only the objects, colliders, bodies and fields its
    /// scripts use. Walls are trigger colliders told apart by their offsets.
    /// </summary>
    public static class BonusScenes
    {
        public const int BatLayer = 8, WaterLayer = 4, UILayer = 5;

        public static void Register(Dictionary<string, System.Action> builders)
        {
            builders["Pong"] = Pong;
            builders["Bouncer"] = Bouncer;
            builders["Baseball"] = Baseball;
            builders["Bubbles"] = Bubbles;
            builders["Claw"] = Claw;
            builders["Fishing"] = Fishing;
            builders["Flappy"] = Flappy;
            builders["Match"] = Match;
            builders["Mines"] = Mines;
            builders["Pachinko"] = Pachinko;
        }

        /// <summary>
        /// The project's layer collision matrix: a bubble in flight passes the end line, and dropped
        /// bubbles meet nothing.
        /// </summary>
        public static void LayerCollisions()
        {
            Physics2D.IgnoreLayerCollision(0, WaterLayer);
            for (int i = 0; i < 32; i++) Physics2D.IgnoreLayerCollision(UILayer, i);
        }

        static GameObject Root(string name)
        {
            GameObject root = Obj(name);
            root.Add<Minigame>("Stacks", Assets.StaticStackList, "staticDeck", Assets.StaticDeck, "staticCard", Assets.StaticCard);
            root.AddComponent<Navigator>();
            return root;
        }

        static Rigidbody2D Body(GameObject go, bool kinematic, float mass = 1f)
        {
            return go.Add<Rigidbody2D>("isKinematic", kinematic, "mass", mass);
        }

        static ClawGameCard Toy(string name, Transform parent, float x, float y)
        {
            GameObject toy = Obj(name, parent, x, y);
            return toy.Add<ClawGameCard>("Number", Text("Number", string.Empty, toy.transform, 0, 0.2f),
                "Suit", Text("Suit", string.Empty, toy.transform, 0, -0.2f));
        }

        static Sprite[] PointerSprites() { return new[] { new Sprite("Waiting"), new Sprite("Pointer") }; }

        static void Pong()
        {
            GameObject root = Root("Pong");
            Transform prefabs = Prefabs();
            GameObject ball = Obj("Ball", prefabs);
            Body(ball, true);
            ball.Add<CircleCollider2D>("radius", 0.2f, "isTrigger", true);
            ball.AddComponent<PongBall>();

            Brick[] bricks = new Brick[2];
            for (int i = 0; i < 2; i++)
            {
                GameObject brick = Obj(i == 0 ? "Brick" : "MultiBallBrick", prefabs);
                Box(brick, 0.45f, 0.9f, true);
                Obj("Outline", brick.transform).AddComponent<LineRenderer>();
                bricks[i] = brick.Add<Brick>("hits", 1 + i, "multiBall", i == 1, "colors", new[] { Color.cyan, Color.magenta });
            }
            Obj("Bricks", root.transform, 5).Add<BrickZone>("pf_brick", bricks);

            GameObject walls = Obj("Walls", root.transform);
            Box(walls, 20, 1, true, 0, 5.5f);
            Box(walls, 20, 1, true, 0, -5.5f);
            Box(walls, 1, 12, true, 9.5f, 0);
            GameObject paddle = Obj("Paddle", root.transform, -7);
            Box(paddle, 0.4f, 2f, true);
            paddle.Add<PaddleControl>("trackY", true, "bounds", new Vector2(7, 4));

            GameObject card = Obj("ArenaCard", root.transform, 7.5f);
            Box(card, 1.4f, 2f, true);
            card.Add<ArenaCard>("staticCard", Assets.StaticCard);
            root.Add<PongArena>("pf_ball", ball.GetComponent<PongBall>());
        }

        static void Bouncer()
        {
            GameObject root = Root("Bouncer");
            GameObject bouncer = Obj("Bouncer", root.transform, 0, 3);
            Body(bouncer, false);
            bouncer.Add<CircleCollider2D>("radius", 0.7f, "isTrigger", true);
            bouncer.AddComponent<Bouncer>();
            GameObject hitter = Obj("Hitter", root.transform, 0, -4);
            Box(hitter, 2f, 0.4f, false);
            hitter.Add<PaddleControl>("trackX", true, "trackY", false, "bounds", new Vector2(7, 4));
            root.Add<BouncerGame>("bouncer", bouncer.GetComponent<Bouncer>());
        }

        static void Baseball()
        {
            GameObject root = Root("Baseball");
            GameObject ball = Obj("Ball", root.transform, 0, 5);
            Body(ball, false, 2f);
            ball.Add<CircleCollider2D>("radius", 0.2f);

            GameObject bat = Obj("Bat", root.transform, 0, -3);
            Body(bat, true, 3f);
            Box(bat, 2f, 0.3f, false);
            bat.AddComponent<BaseballBat>();
            GameObject strike = Obj("StrikeZone", root.transform, 0, -6);
            Box(strike, 3f, 1f, true);
            strike.AddComponent<BaseballStrike>();
            GameObject run = Obj("HomeRun", root.transform, 0, 7);
            Box(run, 20f, 1f, true);
            run.AddComponent<BaseballRun>();
            for (int i = 0; i < 3; i++)
            {
                Card card = GamePlayScene.CardPrefab(root.transform);
                card.transform.localPosition = new Vector3(-4 + 4 * i, 3 - (i % 2) * 2);
                Box(card.gameObject, 1.4f, 2f, true);
                card.gameObject.Add<BaseballCard>("play", 1f);
            }
            root.Add<Baseball>("Ball", ball.GetComponent<Rigidbody2D>(), "strikeText", Text("Strikes", string.Empty, root.transform, 6, 4));
        }

        /// <summary>A bubble: a card of the claw game's kind on a kinematic trigger body.</summary>
        static BubbleBubble Bubble(string name, Transform parent, float x, float y, bool anchor, int id)
        {
            ClawGameCard card = Toy(name, parent, x, y);
            card.Initialze(id);
            GameObject go = card.gameObject;
            Body(go, true);
            go.Add<CircleCollider2D>("radius", 0.55f, "isTrigger", true);
            GameObject boom = Obj("Boom", go.transform);
            boom.Add<ParticleSystem>("playOnAwake", false);
            float h = 0.866f;
            BubbleBubble bubble = go.Add<BubbleBubble>("anchor", anchor, "Boom", boom.GetComponent<ParticleSystem>(), "neighborPositions", new[]
            {
                new Vector3(1, 0), new Vector3(-1, 0), new Vector3(0.5f, h), new Vector3(-0.5f, h), new Vector3(0.5f, -h), new Vector3(-0.5f, -h),
            });
            return bubble;
        }

        static void Bubbles()
        {
            GameObject root = Root("Bubbles");
            GameObject top = Obj("Top", root.transform);
            for (int i = 0; i < 8; i++) Bubble("Anchor" + i, top.transform, -3.5f + i, 5, true, 52).gameObject.layer = BatLayer;
            int[] suits = { 0, 1, 2, 3, 1, 2, 3, 0, 2, 3, 0, 1, 3, 0 };
            for (int i = 0; i < 7; i++) Bubble("Row1_" + i, top.transform, -3 + i, 5 - 0.866f, false, suits[i] * 13 + i).gameObject.layer = BatLayer;
            for (int i = 0; i < 7; i++) Bubble("Row2_" + i, top.transform, -3.5f + i, 5 - 1.732f, false, suits[i + 7] * 13 + i + 6).gameObject.layer = BatLayer;
            GameObject walls = Obj("Walls", root.transform);
            Box(walls, 1, 14, true, -4.6f);
            Box(walls, 1, 14, true, 4.6f);
            GameObject line = Obj("EndLine", root.transform, 0, -3);
            line.layer = WaterLayer;
            Box(line, 9, 0.2f, true);
            line.AddComponent<BubbleGameEndOnCollide>();

            GameObject aimer = Obj("Aimer", root.transform, 0, -5);
            aimer.Add<PaddleControl>("trackY", false, "trackZ", true, "zBounds", new Vector2(-60, 60), "bounds", new Vector2(0, 5));
            BubbleBubble next = Bubble("NextBubble", root.transform, 6, -5, false, 0);
            Card holder = GamePlayScene.CardPrefab(root.transform);
            holder.transform.localPosition = new Vector3(-6.5f, -4);
            root.Add<BubbleGame>("bb", next, "aimer", aimer.transform, "top", top.transform, "cardHolder", holder);
        }

        static void Claw()
        {
            GameObject root = Root("Claw");
            GameObject claw = Obj("Claw", root.transform, 0, 4);
            claw.Add<PaddleControl>("trackX", true, "trackY", false, "bounds", new Vector2(7, 4));
            SpringJoint2D[] chain = new SpringJoint2D[3];
            for (int i = 0; i < 3; i++) chain[i] = Obj("Link" + i, claw.transform, 0, -0.3f * i).Add<SpringJoint2D>("distance", 0.3f);
            HingeJoint2D left = Obj("LeftArm", claw.transform, -0.4f, -1).AddComponent<HingeJoint2D>();
            HingeJoint2D right = Obj("RightArm", claw.transform, 0.4f, -1).AddComponent<HingeJoint2D>();
            claw.Add<ClawMech>("chain", chain, "leftArm", left, "rightArm", right);
            GameObject rail = Obj("Rail", root.transform, 0, 5.5f);
            Obj("Cable", root.transform).Add<LineRenderer>().gameObject.Add<Connection>("t1", rail.transform, "t2", claw.transform);

            ClawGameCard toy = Toy("Toy", root.transform, 0, -1);
            Body(toy.gameObject, true);
            Box(toy.gameObject, 0.8f, 0.8f, false);
            GameObject win = Obj("WinChute", root.transform, -6, -3);
            Box(win, 2f, 2f, false);
            win.Add<ClawGameWin>("minig", root.GetComponent<Minigame>());
            root.Add<ClawGame>("Toy", toy);
        }

        static void Fishing()
        {
            GameObject root = Root("Fishing");
            root.Add<LineRenderer>().positionCount = 2;
            Transform bobber = Obj("Bobber", root.transform, 2, -1).transform;
            Transform hook = Obj("Hook", bobber, 0, -0.5f).transform;
            GameObject splash = Obj("Splash", root.transform, 2, -1);
            splash.Add<ParticleSystem>("playOnAwake", false, "duration", 0.5f);
            GameObject water = Obj("Water", root.transform, 0, -1);
            water.Add<LineRenderer>().positionCount = 4;
            water.AddComponent<FishingTopWater>();
            Obj("Cloud", root.transform, -8, 4).Add<MoveOverTime>("Translation", new Vector2(1, 0), "Speed", 0.25f);
            root.Add<FishingRod>("bobber", bobber, "splash", splash.GetComponent<ParticleSystem>(), "hook", hook);
        }

        static void Flappy()
        {
            GameObject root = Root("Flappy");
            GameObject bird = Obj("Flapper", root.transform, -3, 0);
            Body(bird, false);
            bird.Add<CircleCollider2D>("radius", 0.4f);
            Transform wing = Obj("Wing", bird.transform, -0.3f).transform;
            Transform wing2 = Obj("Wing2", bird.transform, 0.3f).transform;
            wing2.localScale = new Vector3(-1, 1, 1);
            bird.Add<Flapper>("wings", new[] { wing, wing2 });

            GameObject obstacle = Obj("Obstacle", root.transform, 8, 0);
            Box(obstacle, 1, 6, true, 0, 4.5f);
            Box(obstacle, 1, 6, true, 0, -4.5f);
            Box(obstacle, 0.2f, 3, true, 0.5f, 0);
            obstacle.AddComponent<FlappyObstacle>();
            GameObject bounds = Obj("Bounds", root.transform);
            Box(bounds, 30, 1, true, 0, -6);
            Box(bounds, 30, 1, true, 0, 6);
            root.AddComponent<FlappyGame>();
        }

        static void Match()
        {
            GameObject root = Root("Match");
            Card card = GamePlayScene.CardPrefab(Prefabs());
            GameObject pointer = GamePlayScene.Pointer(root.transform);
            Sprite[] sprites = PointerSprites();
            MatchGameMouse mouse = pointer.Add<MatchGameMouse>("Waiting", sprites[0], "Pointer", sprites[1]);
            root.Add<MatchGame>("pf_card", card, "mouse", mouse);
        }

        static void Mines()
        {
            GameObject root = Root("Mines");
            GameObject tile = Obj("Tile", root.transform);
            tile.Add<BoxCollider>("size", new Vector3(1f, 0.9f, 0.005f));
            GameObject cover = Obj("Top", tile.transform, 0, 0, -0.01f);
            cover.AddComponent<SpriteRenderer>();
            tile.Add<MineTile>("text", Text("Number", string.Empty, tile.transform), "top", cover);
            GameObject pointer = GamePlayScene.Pointer(root.transform);
            Sprite[] sprites = PointerSprites();
            TwoButtonMouse mouse = pointer.Add<TwoButtonMouse>("Waiting", sprites[0], "Pointer", sprites[1]);
            root.Add<MinesGame>("mouse", mouse, "pf_Tile", tile.GetComponent<MineTile>(), "Width", 10, "Height", 8);
        }

        static Spin Spinner(Transform parent, float x, float y)
        {
            GameObject spinner = Obj("Spinner", parent, x, y);
            Box(spinner, 0.6f, 0.2f, false);
            return spinner.Add<Spin>("speed", 90f);
        }

        static void Pachinko()
        {
            GameObject root = Root("Pachinko");
            GameObject ball = Obj("Ball", root.transform, 0, -4);
            Body(ball, false);
            ball.Add<CircleCollider2D>("radius", 0.15f);
            ball.AddComponent<PachinkoBall>();
            GameObject target = Obj("Target", root.transform, 0, -1.5f);
            Box(target, 1.4f, 1f, true);
            Spin[] spinners = { Spinner(root.transform, 0, -3.2f), Spinner(root.transform, 0, -2.6f) };
            GameObject gate = Obj("Gate", root.transform, 0, 2);
            gate.Add<PachinkoGate>("spinners", spinners, "doors", new[] { Obj("LeftDoor", gate.transform, -1).transform, Obj("RightDoor", gate.transform, 1).transform });
            Transform power = Obj("Power", root.transform, -6, -5).transform;
            root.Add<Pachinko>("Ball", ball.GetComponent<Rigidbody2D>(), "BallCount", 30, "Origin", new Vector2(0, -4),
                "AimRange", new Vector2(200, 600), "target", target.AddComponent<PachinkoTarget>(),
                "TextBallsLeft", Text("BallsLeft", string.Empty, root.transform, 6, 0), "Header", Text("Header", "JACKPOT", root.transform, 0, 5),
                "spinners", spinners, "power", power);
        }
    }
}
