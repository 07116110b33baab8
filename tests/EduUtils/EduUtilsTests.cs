/*
 * Unit tests for the EduUtils helpers: the randomizers and their rules, the time calculator, grid,
 * child sequence, life display and particle cleanup components, the mouse and collider event
 * systems, the sound manager and format validator, and the result kept by MainGameScript. Most
 * tests start from Host.NewScene and build their own objects instead of loading a game scene.
 * Several call Host.Begin after adding components and before checking them, and timed behaviour is
 * checked by moving the clock with Host.Run or Host.Step. All classes share the xUnit collection
 * "engine", so they run one at a time, not in parallel with each other.
 */
using System.Collections.Generic;
using System.Linq;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("engine")]
    public class RandomizerTests
    {
        [Fact]
        public void DrawsTheInclusiveRangeWithoutRepeats()
        {
            Host.NewScene();
            // The bounds are inclusive, so 3 to 7 gives a pool of five, and with no repeats each
            // draw is new.
            Randomizer r = new Randomizer(3, 7, false);
            HashSet<int> drawn = new HashSet<int>();
            for (int i = 0; i < 5; i++)
                Assert.True(drawn.Add(r.getRandom()));
            Assert.Equal(new HashSet<int> { 3, 4, 5, 6, 7 }, drawn);
            Assert.False(r.randomRule.hasNumbersLeft());
            // Once the pool is empty, drawing with no argument or with false throws.
            Assert.Throws<System.InvalidOperationException>(() => r.getRandom());
            Assert.Throws<System.InvalidOperationException>(() => r.getRandom(false));
            // With true a value is still drawn, and four numbers left afterwards show the pool was
            // refilled to five before that draw.
            Assert.InRange(r.getRandom(true), 3, 7);
            Assert.Equal(4, r.randomRule.getNumbersLeft());
        }

        [Fact]
        public void BlocksLastUntilResetAndRemovalsForGood()
        {
            Host.NewScene();
            // An array of four gives a pool of four numbers, 0 to 3, as the draws below confirm.
            Randomizer r = new Randomizer(new int[4]);
            r.randomRule.addBlock(1);
            Assert.Equal(1, r.randomRule.getLastBlock());
            Assert.Equal(3, r.randomRule.getNumbersLeft());
            // A block and a removal each take a number out, but Reset brings back only the block:
            // 4 - 1 - 1 = 2 left, then 3 after Reset, never 4.
            r.randomRule.removeBlock(2);
            Assert.Equal(2, r.randomRule.getNumbersLeft());
            r.randomRule.Reset();
            Assert.Equal(3, r.randomRule.getNumbersLeft());
            List<int> drawn = new List<int>();
            // Each draw becomes the last block, and with three numbers in play each run of three
            // draws holds 0, 1 and 3 once each and never 2.
            for (int i = 0; i < 9; i++)
            {
                drawn.Add(r.getRandom());
                Assert.Equal(drawn[i], r.randomRule.getLastBlock());
            }
            Assert.DoesNotContain(2, drawn);
            for (int i = 0; i < 9; i += 3)
                Assert.Equal(new[] { 0, 1, 3 }, drawn.Skip(i).Take(3).OrderBy(v => v));
        }

        [Fact]
        public void SemiRandomNeverRunsDryNorRepeats()
        {
            Host.NewScene();
            // The semi-random rule never runs out: 200 draws stay in 0 to 2, none equals the one
            // before it, and all three values turn up.
            Randomizer r = Randomizer.CreateRandomizer<RandomizerRules.SemiRandom>(new int[3], false);
            int last = r.getRandom(false);
            HashSet<int> seen = new HashSet<int> { last };
            for (int i = 0; i < 200; i++)
            {
                int v = r.getRandom(false);
                Assert.InRange(v, 0, 2);
                Assert.NotEqual(last, v);
                seen.Add(v);
                last = v;
            }
            Assert.Equal(3, seen.Count);
        }

        [Fact]
        public void TimeCalculatorScalesTheDistance()
        {
            // With these arguments the time is half the distance: 4 gives 2, and the origin to (3,
            // 4, 0) is distance 5, giving 2.5.
            TimeCalculator t = new TimeCalculator(2f, 1f);
            Assert.Equal(2f, t.calcTime(4f), 4);
            Assert.Equal(2.5f, t.calcTime(Vector3.zero, new Vector3(3, 4, 0)), 4);
        }
    }

    [Collection("engine")]
    public class VisualTests
    {
        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go;
        }

        [Fact]
        public void GridRepKnowsSidesAndNeighbours()
        {
            Host.NewScene();
            GameObject root = new GameObject("grid");
            for (int i = 0; i < 3; i++)
            {
                GameObject row = Child(root, "row" + i);
                for (int j = 0; j < 4; j++)
                    Child(row, "cell" + i + j);
            }
            // The grid is checked only after Host.Begin; the hierarchy gives 3 rows of 4, indexed
            // grid[row][column], so grid[1][2] is "cell12".
            GridRep grid = root.AddComponent<GridRep>();
            Host.Begin();
            Assert.Equal(3, grid.rows);
            Assert.Equal(4, grid.cols);
            Assert.Equal("cell12", grid[1][2].name);
            GridPoint topLeft = new GridPoint(0, 0), bottomRight = new GridPoint(2, 3);
            // Row 0 is the top and column 0 the left, so (0, 0) has nothing above or to its left,
            // and (2, 3) nothing below or to its right.
            Assert.False(grid.hasAbove(topLeft) || grid.hasToLeft(topLeft));
            Assert.True(grid.hasBelow(topLeft) && grid.hasToRight(topLeft));
            Assert.False(grid.hasBelow(bottomRight) || grid.hasToRight(bottomRight));
            Assert.True(grid.hasAbove(bottomRight) && grid.hasToLeft(bottomRight));
            Assert.True(grid.isNeighbor(new GridPoint(1, 1), new GridPoint(1, 2)));
            Assert.True(grid.isNeighbor(new GridPoint(1, 1), new GridPoint(0, 1)));
            Assert.False(grid.isNeighbor(new GridPoint(1, 1), new GridPoint(2, 2)));
            Assert.False(grid.isNeighbor(new GridPoint(1, 1), new GridPoint(1, 3)));
            Assert.Equal(new[] { "(0, 1)", "(1, 0)" }, grid.getNeighbors(topLeft, false).Select(p => p.ToString()).OrderBy(s => s));
            // Without diagonals an inner cell has 4 neighbours and with them 8; the corner (0, 3)
            // has 3 with diagonals: left, below and below-left.
            Assert.Equal(4, grid.getNeighbors(new GridPoint(1, 1), false).Count());
            Assert.Equal(8, grid.getNeighbors(new GridPoint(1, 1), true).Count());
            Assert.Equal(3, grid.getNeighbors(new GridPoint(0, 3), true).Count());
        }

        [Fact]
        public void ObjectSequenceShowsOnlyTheCurrentChild()
        {
            Host.NewScene();
            GameObject go = new GameObject("seq");
            GameObject[] kids = { Child(go, "a"), Child(go, "b"), Child(go, "c") };
            GameObject other = Child(go, "other");
            ObjectSequence seq = go.AddComponent<ObjectSequence>();
            // Only the listed children are managed; "other" stays active throughout.
            seq.children = kids;
            Host.Begin();
            Assert.Equal(new[] { true, false, false }, kids.Select(k => k.activeSelf));
            seq.setCurrentChildIndex(2);
            Assert.Equal(new[] { false, false, true }, kids.Select(k => k.activeSelf));
            Assert.Equal(2u, seq.CurrentChildIndex);
            Assert.Same(kids[2], seq.CurrentChild);
            // The index can be set as an int or a uint; 3 is past the last child and throws an
            // ArgumentException or a subclass of it.
            seq.setCurrentChildIndex(1u);
            Assert.Same(kids[1], seq.CurrentChild);
            Assert.True(go.activeSelf && other.activeSelf);
            Assert.ThrowsAny<System.ArgumentException>(() => seq.setCurrentChildIndex(3));
        }

        [Fact]
        public void LifeHUDHidesOneIconALife()
        {
            Host.NewScene();
            GameObject go = new GameObject("lifes");
            GameObject[] icons = { Child(go, "l0"), Child(go, "l1"), Child(go, "l2") };
            LifeHUD hud = go.AddComponent<LifeHUD>();
            Host.Begin();
            // Each call hides one icon from the end and returns the lives left; at zero it keeps
            // returning 0.
            Assert.Equal(2, hud.decreaseLifes());
            Assert.Equal(new[] { true, true, false }, icons.Select(i => i.activeSelf));
            Assert.Equal(1, hud.decreaseLifes());
            Assert.Equal(0, hud.decreaseLifes());
            Assert.Equal(0, hud.decreaseLifes());
            Assert.All(icons, i => Assert.False(i.activeSelf));
        }

        [Fact]
        public void ParticleSystemCleanerFiresOnceThenDestroys()
        {
            Host.NewScene();
            GameObject prefab = Host.Prefab(new GameObject("effect"));
            prefab.AddComponent<ParticleSystem>().duration = 0.5f;
            prefab.AddComponent<ParticleSystemCleaner>();
            Host.Begin();
            // The test listens on a clone, and the prefab itself must survive the clone's cleanup.
            ParticleSystemCleaner cleaner = Object.Instantiate(prefab.GetComponent<ParticleSystemCleaner>());
            List<ParticleSystemEvent> done = new List<ParticleSystemEvent>();
            cleaner.ParticleSystemDone += t => done.Add(t);
            // At 0.4 seconds the 0.5-second effect has not ended; by 0.6 the event has fired once
            // with the clone as sender; by 0.8 it has not fired again and the clone is gone.
            Host.Run(0.4f);
            Assert.Empty(done);
            Assert.True(cleaner != null);
            Host.Run(0.2f);
            Assert.Single(done);
            Assert.Same(cleaner, done[0]);
            Host.Run(0.2f);
            Assert.Single(done);
            // The null comparison follows Unity's rule that a destroyed object equals null.
            Assert.True(cleaner == null);
            Assert.True(prefab != null);
        }
    }

    [Collection("engine")]
    public class EventsTests
    {
        [Fact]
        public void MouseEventsReachHandlersUntilRemoved()
        {
            Host.NewScene();
            GameObject go = new GameObject("button");
            go.AddComponent<BoxCollider2D>();
            Host.Begin();
            List<string> got = new List<string>();
            GenericMouseEvent<GameObject>.MouseDelegate handler = (t, type) => got.Add(t.name + " " + type);
            // GetOrAddComponent adds the system on first use and returns the same one afterwards.
            go.GetOrAddComponent<MouseEventSystem>().MouseEvent += handler;
            Assert.Same(go.GetComponent<MouseEventSystem>(), go.GetOrAddComponent<MouseEventSystem>());
            Host.Click(go);
            // One click raises MouseDown, MouseUp and CLICK, in that order, with the object as
            // sender; CLICKED is the same enum value as CLICK.
            Assert.Equal(new[] { "button MouseDown", "button MouseUp", "button CLICK" }, got);
            Assert.Equal(MouseEventType.CLICK, MouseEventType.CLICKED);
            go.GetOrAddComponent<MouseEventSystem>().MouseEvent -= handler;
            Host.Click(go);
            Assert.Equal(3, got.Count);
        }

        [Fact]
        public void ColliderEventSystemRaisesOncePerEntry()
        {
            Host.NewScene();
            GameObject a = new GameObject("a");
            // a is a trigger at the origin and b starts 5 away with a kinematic body, so nothing
            // touches until b is moved to 0.5.
            a.AddComponent<BoxCollider2D>().isTrigger = true;
            GameObject b = new GameObject("b");
            b.transform.position = new Vector3(5, 0, 0);
            Collider2D bCollider = b.AddComponent<BoxCollider2D>();
            b.AddComponent<Rigidbody2D>().isKinematic = true;
            ColliderEventSystem events = a.GetOrAddComponent<ColliderEventSystem>();
            List<Collider2D> triggers = new List<Collider2D>();
            events.TriggerEntered += (t, other) => { Assert.Same(events, t); triggers.Add(other); };
            Host.Run(0.1f);
            Assert.Empty(triggers);
            b.transform.position = new Vector3(0.5f, 0, 0);
            Host.Run(0.1f);
            // The entry is reported once, with the events system as sender and b's collider as the
            // other, though b stays inside for the rest of the run.
            Assert.Equal(new[] { bCollider }, triggers);

            // In a fresh scene the box has a body that is not kinematic and starts 1.5 above the
            // floor; within one second the floor must report it exactly once.
            Host.NewScene();
            GameObject floor = new GameObject("floor");
            floor.AddComponent<BoxCollider2D>();
            GameObject box = new GameObject("box");
            box.transform.position = new Vector3(0, 1.5f, 0);
            Collider2D boxCollider = box.AddComponent<BoxCollider2D>();
            box.AddComponent<Rigidbody2D>();
            List<Collider2D> hits = new List<Collider2D>();
            floor.GetOrAddComponent<ColliderEventSystem>().ColliderEntered += (t, other) => hits.Add(other);
            Host.Run(1f);
            Assert.Equal(new[] { boxCollider }, hits);
        }
    }

    [Collection("engine")]
    public class SoundAndGameTests
    {
        [Fact]
        public void SoundManagerPlaysAndStops()
        {
            Host.NewScene();
            // reset comes first so the test does not start from an instance left by another test.
            SoundManager.reset();
            SoundManager manager = SoundManager.getInstance();
            Assert.Same(manager, SoundManager.getInstance());
            // 44100 samples at 44100 Hz make a one-second clip, so it has ended by 1.1 seconds.
            SoundClip beep = manager.addSound(AudioClip.Create("beep", 44100, 1, 44100, false), "SFX");
            AudibleSound first = manager.Play(beep);
            Assert.True(first.isPlaying);
            Host.Run(1.1f);
            Assert.False(first.isPlaying);
            // Stopping an ended sound is allowed, and later plays of the same clip give new
            // handles, so first stays stopped.
            first.Stop();
            AudibleSound second = manager.Play(beep), third = manager.Play(beep);
            Assert.False(first.isPlaying);
            // Two plays of one clip run side by side, and stopping one leaves the other playing.
            second.Stop();
            Assert.False(second.isPlaying);
            Assert.True(third.isPlaying);
            // A sound added with a null clip still gives a handle, one that does not play.
            Assert.False(manager.Play(manager.addSound(null, "SFX")).isPlaying);
            // reset stops what is playing and drops the instance; the old manager compares equal
            // to null only after the next Host.Step.
            SoundManager.reset();
            Assert.False(third.isPlaying);
            Assert.NotSame(manager, SoundManager.getInstance());
            Host.Step();
            Assert.True(manager == null);
        }

        [Fact]
        public void FormatValidatorChecksTheFrequency()
        {
            FormatValidator v = new FormatValidator();
            // Mono clips at 44100 Hz pass by default, and 22050 Hz fails until the frequency field
            // is set to 22050.
            v.setAudioClip(AudioClip.Create("a", 100, 1, 44100, false));
            Assert.True(v.isFormatValid());
            v.setAudioClip(AudioClip.Create("b", 100, 1, 22050, false));
            Assert.False(v.isFormatValid());
            v.frequency = 22050;
            Assert.True(v.isFormatValid());
        }

        /// <summary>
        /// Lets the test call die from outside the class.
        /// </summary>
        class Game : MainGameScript
        {
            public void End(int result) { die(result); }
        }

        [Fact]
        public void DieKeepsAndLogsTheResult()
        {
            Host.NewScene();
            Game game = new GameObject("game").AddComponent<Game>();
            Host.Begin();
            List<string> log = new List<string>();
            Application.LogCallback listen = (text, trace, type) => log.Add(text);
            // The listener is removed right after die so that only its line is kept: before die
            // the result is -1, after it the number given, logged once as "result: 1".
            Application.logMessageReceived += listen;
            Assert.Equal(-1, game.Result);
            game.End(1);
            Application.logMessageReceived -= listen;
            Assert.Equal(1, game.Result);
            Assert.Equal(new[] { "result: 1" }, log);
        }
    }
}
