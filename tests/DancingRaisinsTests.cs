/*
 * Drops the three raisins into the glass at staggered times and clicks one again while it is
 * already in the glass. After the end it checks that every raisin's sequence stands at index 1.
 */
using EduUtils.Visual;
using Xunit;

namespace Tests
{
    [Collection("engine")]
    public class DancingRaisinsTests
    {
        [Fact]
        public void EveryRaisinDroppedIntoTheGlassSinksAndRises()
        {
            using (Play p = new Play("DancingRaisins", 1))
            {
                p.Wait(0.5f);
                p.Click("Raisin0");
                p.Wait(0.2f);
                p.Click("Raisin2");
                p.Click("Raisin0"); // already in the glass: nothing happens
                p.Wait(0.3f);
                p.Click("Raisin1");
                p.Ends(1, 15);
                for (int i = 0; i < 3; i++)
                    Assert.Equal(1u, p["Raisin" + i].GetComponent<ObjectSequence>().CurrentChildIndex);
            }
        }
    }
}
