using System.Collections.Generic;
using TMPro;
using UnityEngine;
using static Host.Kit;

namespace Host
{
    /// <summary>
    /// The solitaire table: seven columns, four foundations, the stock and the waste, the radical
    /// stack, the card and dropper prefabs and the pointer. Columns sit 2 apart from x -6, with the
    /// stock, waste, radical stack and foundations along y 4. The pointer hides with the table while a
    /// bonus game plays.
    /// </summary>
    public static class GamePlayScene
    {
        public const float ColumnsY = 1f, TopRowY = 4f, PointerZ = -5f;

        public static float ColumnX(int i) { return -6f + 2f * i; }

        public static void Register(Dictionary<string, System.Action> builders) { builders["GamePlay"] = Build; }

        /// <summary>
        /// A card: Card and a box on the root, whose one child is the body with the three texts and
        /// the back.
        /// </summary>
        public static Card CardPrefab(Transform parent)
        {
            GameObject card = Obj("Card", parent);
            card.Add<BoxCollider>("size", new Vector3(1.4f, 2f, 0.005f));
            GameObject body = Obj("Body", card.transform);
            TMP_Text number = Text("Number", string.Empty, body.transform, -0.5f, 0.8f);
            TMP_Text number2 = Text("Number2", string.Empty, body.transform, 0.5f, -0.8f);
            TMP_Text suit = Text("Suit", string.Empty, body.transform);
            GameObject back = Obj("Back", body.transform, 0, 0, -0.001f);
            back.AddComponent<SpriteRenderer>();
            return card.Add<Card>("Number", number, "Number2", number2, "Suit", suit, "back", back, "cardBody", body,
                "red", new Color(0.667f, 0, 0), "black", Color.black);
        }

        /// <summary>A pointer that the mouse moves; its ray looks along z.</summary>
        public static GameObject Pointer(Transform parent, float boundsX = 9f, float boundsY = 6f)
        {
            GameObject pointer = Obj("Pointer", parent, 0, 0, PointerZ);
            Obj("PointerSprite", pointer.transform).AddComponent<SpriteRenderer>();
            pointer.Add<PaddleControl>("trackX", true, "trackY", true, "bounds", new Vector2(boundsX, boundsY));
            return pointer;
        }

        /// <summary>A stack's box lies behind its cards, so an empty one can be hit; the stock's lies in front.</summary>
        static CardStack Stack(string name, Transform parent, float x, float y, params object[] fields)
        {
            GameObject go = Obj(name, parent, x, y);
            go.Add<BoxCollider>("size", new Vector3(1.4f, 2f, 0.005f), "center", new Vector3(0, 0, name == "Stock" ? -1f : 0f));
            GameObject arrow = Obj(name + "Hint", go.transform, 0, 1.2f, -0.5f);
            arrow.AddComponent<SpriteRenderer>();
            CardStack stack = go.Add<CardStack>(fields);
            Set(stack, "hintArrow", arrow);
            return stack;
        }

        static void Build()
        {
            Transform prefabs = Prefabs();
            Card card = CardPrefab(prefabs);
            GameObject dropper = Obj("Dropper", prefabs);
            dropper.AddComponent<Rigidbody2D>();

            GameObject tableRoot = Obj("Table");
            GameObject table = Obj("Stacks", tableRoot.transform);
            CardStack[] columns = new CardStack[7];
            for (int i = 0; i < 7; i++)
                columns[i] = Stack("Column" + i, table.transform, ColumnX(i), ColumnsY, "waterfallLayout", true, "acceptsDecendingOpposites", true);
            CardStack[] aces = new CardStack[4];
            for (int i = 0; i < 4; i++)
                aces[i] = Stack("Foundation" + i, table.transform, ColumnX(i + 3), TopRowY, "acceptsAcendingLikes", true);
            CardStack stock = Stack("Stock", table.transform, ColumnX(0), TopRowY, "DealFrom", true);
            CardStack waste = Stack("Waste", table.transform, ColumnX(1), TopRowY, "PlayFrom", true);
            CardStack radical = Stack("Radical", table.transform, ColumnX(2), TopRowY, "isRadical", true, "staticCard", Assets.StaticCard);
            radical.gameObject.AddComponent<Navigator>();

            TMP_Text complete = Text("AutoComplete", "RIGHT CLICK TO PUT UP THE CARDS", tableRoot.transform, 0, -5, false);
            GameObject bg = Obj("Background", tableRoot.transform, 0, 0, 1);
            bg.AddComponent<SpriteRenderer>();
            tableRoot.AddComponent<Navigator>();
            tableRoot.Add<Table>("Stacks", Assets.StaticStackList, "staticDeck", Assets.StaticDeck, "staticCard", Assets.StaticCard,
                "table", table, "pf_Card", card, "pf_Dropper", dropper.GetComponent<Rigidbody2D>(), "columns", columns, "aces", aces,
                "deckBottom", stock, "deckTop", waste, "completeMsg", complete, "BG", bg);

            GameObject pointer = Pointer(table.transform);
            pointer.Add<CardMouse>("Waiting", new Sprite("Waiting"), "Pointer", new Sprite("Pointer"));

            GameObject unlock = Obj("Unlock");
            unlock.Add<GameUnlockDisplay>("games", Assets.MiniGames, "text", Text("UnlockText", "{0} UNLOCKED", unlock.transform, 0, 5, false));
        }
    }
}
