using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("engine")]
    public class LineDrawerLevelManagerTests
    {
        [Fact]
        public void BallSlidesAlongTheDrawnLineIntoTheCup()
        {
            using (Play p = new Play("LineDrawerLevelManager", 1))
            {
                p.Wait(0.1f);
                Vector3 ball = p["LevelA(Clone)/Ball"].transform.position;
                Host.Mouse(ball.x - 1, ball.y - 1.5f);
                Host.Press();
                for (int i = 1; i <= 3; i++) Host.Mouse(ball.x - 1 + i, ball.y - 1.5f - 0.5f * i);
                Host.Release();
                Assert.NotNull(p["LevelA(Clone)/lineHolder0"].GetComponent<EdgeCollider2D>());
                p.Click("StartBtn");
                p.Click("StartBtn");
                p.Ends(1, 10);
                Assert.Contains("end game good!", p.Log);
                Assert.True(p["Life0"].activeSelf && p["Life2"].activeSelf);
            }
        }

        [Fact]
        public void BallFallsOnTheFloorWithoutALine()
        {
            using (Play p = new Play(() => Scenes.LineDrawerLevelManager(lives: 1), 1))
            {
                p.Wait(0.1f);
                p.Click("StartBtn");
                p.Ends(0, 10);
                Assert.Contains("END GAME BAD", p.Log);
            }
        }
    }
}
