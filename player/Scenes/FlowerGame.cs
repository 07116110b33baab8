using UnityEngine;
using EduUtils.Visual;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>Builds the big bouquet like the small one: a flower, a paper, a bow, then the check button.</summary>
        [Game]
        public static void FlowerGame()
        {
            Camera();
            FlowerGame game = Obj("Game").AddComponent<FlowerGame>();
            game.lifeHUD = Lives();
            game.goodFX = Clip("good");
            game.badFX = Clip("bad");
            game.clickFX = Clip("click");
            game.flowers = Options("FlowerOpt");
            game.papers = Options("PaperOpt");
            game.bows = Options("BowOpt");
            game.bigFlower = Bouquet("BigFlower", 0, -1);
            game.smallFlower = Bouquet("SmallFlower", 5, -1);
            game.checkBtn = Sprite("CheckBtn", null, 5, -4, 1.5f, 1).GetComponent<SpriteRenderer>();
            game.character = Shown("Character", 3, null, -6, -1);
            game.goodEffectPrefab = Effect("GoodEffect");
        }

        /// <summary>Three option slots in a row, each able to show any of the three kinds.</summary>
        static ObjectSequence[] Options(string name)
        {
            ObjectSequence[] slots = new ObjectSequence[3];
            for (int i = 0; i < 3; i++) slots[i] = Seq(name + i, 3, null, 3 * i - 3, 3, 2, 2);
            return slots;
        }

        static FlowerSet Bouquet(string name, float x, float y)
        {
            GameObject go = Obj(name, null, x, y);
            FlowerSet set = go.AddComponent<FlowerSet>();
            set.paper = Shown("Paper", 3, go);
            set.flowers = Shown("Flowers", 3, go, 0, 0.5f);
            set.bow = Shown("Bow", 3, go, 0, -0.5f);
            return set;
        }
    }
}
