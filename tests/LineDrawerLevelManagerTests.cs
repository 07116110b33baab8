/*
 * Tests the line-drawing levels by dragging with Host.Press, Host.Mouse and Host.Release and then
 * pressing StartBtn. DrawAndStart draws a line sloping down from under the cloned level's Ball.
 * With such lines both LevelA and LevelB are won. A hand-drawn line that leads onto the floor
 * first costs Life2 and keeps LevelA, and starting with no line and one life ends the game with 0.
 */
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("engine")]
    public class LineDrawerLevelManagerTests
    {
        /// <summary>Draws a line from under the ball down towards the cup (dir 1 right, -1 left) and starts.</summary>
        static void DrawAndStart(Play p, string level, int dir)
        {
            // Level objects are looked up under their "(Clone)" names.
            Vector3 ball = p[level + "(Clone)/Ball"].transform.position;
            // With the ball at (0, 0) and dir 1, the line goes through (-1, -1.5), (0, -2), (1,
            // -2.5) and (2, -3).
            Host.Mouse(ball.x - dir, ball.y - 1.5f);
            Host.Press();
            for (int i = 1; i <= 3; i++) Host.Mouse(ball.x + dir * (i - 1), ball.y - 1.5f - 0.5f * i);
            Host.Release();
            // The drawn line must have become lineHolder0, carrying an EdgeCollider2D.
            Assert.NotNull(p[level + "(Clone)/lineHolder0"].GetComponent<EdgeCollider2D>());
            p.Click("StartBtn");
            p.Click("StartBtn");
        }

        [Fact]
        public void BallSlidesAlongTheDrawnLineIntoTheCupOnBothLevels()
        {
            using (Play p = new Play("LineDrawerLevelManager", 1))
            {
                p.Wait(0.1f);
                DrawAndStart(p, "LevelA", 1);
                // Waits up to 10 seconds for the LevelB clone. LevelA's clone being gone and the
                // absence of any die call show that the level switched.
                p.Until(() => Host.Find("LevelB(Clone)") != null, 10, "LevelB");
                Assert.Null(Host.Find("LevelA(Clone)"));
                Assert.Empty(p.Results);
                DrawAndStart(p, "LevelB", -1);
                p.Ends(1, 10);
                Assert.Contains("end game good!", p.Log);
                // Life0 and Life2 are still shown, so no life was lost on the way.
                Assert.True(p["Life0"].activeSelf && p["Life2"].activeSelf);
            }
        }

        [Fact]
        public void BallThatTouchesTheFloorBeforeTheCupRetriesTheLevel()
        {
            using (Play p = new Play("LineDrawerLevelManager", 1))
            {
                p.Wait(0.1f);
                // This line drops to y -4.5 and then rises to -3.5.
                Host.Mouse(1, 1.5f);
                Host.Press();
                Host.Mouse(2.5f, -1.5f);
                Host.Mouse(4, -4.5f);
                Host.Mouse(6.5f, -3.5f);
                Host.Release();
                p.Click("StartBtn");
                p.Wait(4);
                // After one failure Life2 is hidden, LevelA is still loaded, LevelB is absent and
                // there is no result: the level is retried.
                Assert.False(p["Life2"].activeSelf);
                Assert.Null(Host.Find("LevelB(Clone)"));
                Assert.NotNull(Host.Find("LevelA(Clone)"));
                Assert.Empty(p.Results);
            }
        }

        [Fact]
        public void BallFallsOnTheFloorWithoutALine()
        {
            // With a single life, the first floor touch must end the game.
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
