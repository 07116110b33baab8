/*
 * Plays the shape-matching game through its scene with a Play harness, reading the ShapeMatcher
 * component's private canClick and generatedShapes fields by reflection to know when input is
 * accepted and which shape is first. The first test matches each shape with its box, once making a
 * wrong match when two shapes remain. The second starts with one life and expects a single wrong
 * box to end the game.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EduUtils.Visual;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("engine")]
    public class ShapeMatcherTests
    {
        static object Field(Play p, string name)
        {
            // A renamed field makes GetField return null, so GetValue throws.
            return typeof(ShapeMatcher).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(p["Game"].GetComponent<ShapeMatcher>());
        }

        /// <summary>The first box that shows the shape, or the first that does not.</summary>
        static GameObject Box(Play p, ObjectSequence shape, bool same)
        {
            // Looks at Box0 to Box2. If the shape's index is 2 and the boxes show 0, 2, 1,
            // same=true gives Box1 and same=false gives Box0. First throws if no box fits.
            return Enumerable.Range(0, 3).Select(i => p["Box" + i])
                .First(b => (b.GetComponent<ObjectSequence>().CurrentChildIndex == shape.CurrentChildIndex) == same);
        }

        [Fact]
        public void MatchesEveryShapeAfterOneWrongBox()
        {
            using (Play p = new Play("ShapeMatcher", 1))
            {
                bool mistaken = false;
                while (p.Results.Count == 0)
                {
                    // The last correct match can end the game rather than enable input, so a
                    // result also ends the wait.
                    p.Until(() => (bool)Field(p, "canClick") || p.Results.Count > 0, 5, "input");
                    if (p.Results.Count > 0) break;
                    List<ObjectSequence> shapes = (List<ObjectSequence>)Field(p, "generatedShapes");
                    ObjectSequence shape = shapes[0];
                    // The mistake happens at most once and must log "bad click" and hide Life2
                    // before the same shape is matched correctly.
                    if (shapes.Count == 2 && !mistaken)
                    {
                        mistaken = true;
                        p.Click(shape.CurrentChild);
                        p.Click(Box(p, shape, false));
                        Assert.Contains("bad click", p.Log);
                        Assert.False(p["Lives/Life2"].activeSelf);
                    }
                    p.Click(shape.CurrentChild);
                    p.Click(Box(p, shape, true));
                }
                Assert.True(mistaken);
                // The wrong match is not counted, so three correct matches must be logged.
                Assert.Equal(3, p.Log.Count(l => l == "good click"));
                p.Ends(1);
            }
        }

        [Fact]
        public void LosesOnAWrongBoxWithTheLastLife()
        {
            using (Play p = new Play(() => Scenes.ShapeMatcher(lives: 1), 1))
            {
                p.Until(() => (bool)Field(p, "canClick"), 1);
                ObjectSequence shape = ((List<ObjectSequence>)Field(p, "generatedShapes"))[0];
                p.Click(shape.CurrentChild);
                p.Click(Box(p, shape, false));
                Assert.Contains("END GAME BAD", p.Log);
                p.Ends(0);
            }
        }
    }
}
