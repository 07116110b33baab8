/*
 * Plays the BurnTheNewspaper scene by clicking the glass when a bug comes within 1.6 of the light
 * and again once it has walked past 1.2, until a result comes. It then checks p.Ends(1) and that
 * the burn hole sequence stands at index 3.
 */
using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("engine")]
    public class BurnTheNewspaperTests
    {
        [Fact]
        public void TurningTheGlassAsideForEachBugBurnsThePaperThrough()
        {
            using (Play p = new Play("BurnTheNewspaper", 1))
            {
                GameObject bug = p["Bug"], glass = p["Glass"];
                // The bug faces the way it walks: it comes towards the light while x and its x scale agree.
                System.Func<bool> coming = () => bug.transform.position.x * bug.transform.localScale.x > 0;
                bool mistake = false;
                while (p.Results.Count == 0)
                {
                    p.Until(() => p.Results.Count > 0 || coming() && System.Math.Abs(bug.transform.position.x) < 1.6f, 10, "a bug near the light");
                    if (p.Results.Count > 0) break;
                    p.Click(glass);
                    // The double click is tried on the first bug only, so a single run checks that
                    // a click during the turn changes nothing.
                    if (!mistake)
                    {
                        p.Click(glass); // ignored while the glass turns
                        mistake = true;
                    }
                    p.Until(() => !coming() && System.Math.Abs(bug.transform.position.x) > 1.2f, 3, "the bug past the light");
                    p.Click(glass);
                    // The glass was turned back in time, so the bug must still be active.
                    Assert.True(bug.activeSelf, "a bug was burnt");
                }
                p.Ends(1);
                Assert.Equal(3u, p["BurnHole"].GetComponent<ObjectSequence>().CurrentChildIndex);
            }
        }
    }
}
