/*
 * Plays the ruler game for two rounds. Each round clicks the ruler, moves the mouse over both
 * arrows and clicks above the papers, after which every paper must reach the ruler's height. The
 * Head object's ObjectSequence index is the state checked along the way: 0 before rubbing, 1 after
 * it and 2 once the ruler is over the papers.
 */
using System;
using System.Linq;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("engine")]
    public class ElectrifyRulerTests
    {
        [Fact]
        public void ChargesTheRulerAndLiftsThePapers()
        {
            using (Play p = new Play("ElectrifyRuler", 1))
            {
                ElectrifyRuler game = p["Game"].GetComponent<ElectrifyRuler>();
                ObjectSequence head = p["Head"].GetComponent<ObjectSequence>();
                p.Wait(0.1f);
                // A click above the papers before the ruler is charged must not change the head.
                p.Click("AbovePapers");
                Assert.Equal(0u, head.CurrentChildIndex);
                for (int round = 0; round < 2; round++)
                {
                    p.Until(() => game.canRulerClick, 4, "ruler clickable");
                    p.Click("Ruler");
                    // Visits the left arrow and then the right one at each arrow's own position.
                    foreach (string arrow in new[] { "ArrowL", "ArrowR" })
                    {
                        Vector3 a = p[arrow].transform.position;
                        Host.Mouse(a.x, a.y);
                    }
                    Assert.Equal(1u, head.CurrentChildIndex);
                    p.Until(() => game.canAbovePapersClick, 3, "drop click allowed");
                    p.Click("AbovePapers");
                    Assert.Equal(2u, head.CurrentChildIndex);
                    Assert.Equal(game.rulerElectrifiedPosition.position, p["Ruler"].transform.position);
                    float rulerY = p["Ruler"].transform.position.y;
                    // Compares each paper's y with the ruler's to within 0.001 rather than
                    // exactly, while Until keeps running frames for up to 2.9 seconds.
                    p.Until(() => game.papers.All(paper => Math.Abs(paper.position.y - rulerY) < 0.001f), 2.9f, "papers at the ruler");
                }
                p.Ends(1, 10);
                // Besides result 1, the game must have logged its good-end message.
                Assert.Contains("END GAME GOOD", p.Log);
            }
        }
    }
}
