using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// Draw a line under the ball, then press start: the ball slides along it off its end into the cup;
        /// without one it falls on the floor and a life is lost. LevelA has the cup on the right,
        /// LevelB on the left; finishing LevelB wins.
        /// </summary>
        [Game]
        public static void LineDrawerLevelManager(int lives = 3)
        {
            Camera();
            LineDrawerLevelManager manager = Obj("Manager").AddComponent<LineDrawerLevelManager>();
            manager.lifeHUD = Lives(lives);
            manager.goodFX = Clip("good");
            manager.badFX = Clip("bad");
            manager.clickFX = Clip("click");
            manager.startButton = Sprite("StartBtn", null, 0, -3, 2, 1);
            manager.restartButton = Sprite("RestartBtn", null, -5, 4, 2, 1);
            manager.levels = new[] { LineLevel("LevelA", 2, 6.5f), LineLevel("LevelB", -2, -6.5f) };
        }

        /// <summary>A level prefab: the ball at (ballX, 3) above the floor, the cup at (cupX, -3).</summary>
        static LineDrawerLevel LineLevel(string name, float ballX, float cupX)
        {
            GameObject root = Obj(name);
            LineDrawerLevel level = root.AddComponent<LineDrawerLevel>();
            level.bg = Sprite("Bg", root, 0, -4.5f, 18, 1);
            GameObject water = Obj("Water", root, cupX, -3);
            level.water = water.AddComponent<Animator>();
            level.water.enabled = false;
            level.goodEffectPrefab = Effect("GoodEffect");
            GameObject ball = Sprite("Ball", root, ballX, 3, 0.5f, 0.5f);
            level.mainBody = ball.AddComponent<Rigidbody2D>();
            level.mainBody.isKinematic = true;
            Sprite("Goal", root, cupX, -3, 3, 2).GetComponent<BoxCollider2D>().isTrigger = true;
            root.SetActive(false);
            return Prefab(level);
        }
    }
}
