/*
 * Paints three candies: a tutorial run on Candy0, one coat of red on Candy1, and yellow then blue
 * on Candy2. Each candy is sent to the plate. Each candy's ObjectSequence index is checked after
 * painting.
 */
using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("engine")]
    public class PaintCandiesTests
    {
        [Fact]
        public void TutorialThenOneAndTwoCoatsFillThePlate()
        {
            using (Play p = new Play("PaintCandies", 1))
            {
                ObjectSequence brush = p["Brush"].GetComponent<ObjectSequence>();
                p.Wait(0.5f);
                // Red picked before the tutorial allows it must leave the brush at index 0.
                p.Click("PaintR");
                Assert.Equal(0u, brush.CurrentChildIndex);
                foreach (string name in new[] { "PaintY", "Candy0", "PaintR", "Candy0", "Plate" }) p.Click(name);
                Assert.Equal(6u, p["Candy0"].GetComponent<ObjectSequence>().CurrentChildIndex);

                // The brush follows the mouse, so moving to (-1, 1) puts it there at z 0.
                Host.Mouse(-1, 1);
                Assert.True(brush.transform.position == new Vector3(-1, 1, 0));
                p.Click("PaintR");
                p.Click("Candy1");
                Assert.Equal(2u, p["Candy1"].GetComponent<ObjectSequence>().CurrentChildIndex);
                p.Click("Plate");

                p.Click("PaintY");
                p.Click("Candy2");
                p.Click("PaintB");
                p.Click("Candy2");
                Assert.Equal(4u, p["Candy2"].GetComponent<ObjectSequence>().CurrentChildIndex);
                p.Click("Plate");
                p.Ends(1);
            }
        }
    }
}
