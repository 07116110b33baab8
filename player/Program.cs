/*
 * Runs one game scene from the command line and plays it from typed commands. Main looks up, by
 * reflection, a public static method of Scenes that carries [Game] and has exactly the requested
 * name, then hands it to Run as a deferred builder. Run hooks Unity's log callback so each message
 * prints with the simulated time, points Scenes.Output at the same writer and starts the scene. It
 * then feeds each trimmed input line to Command, which parses it and calls the matching Host
 * method. Start clears Scenes.AfterStart before building and calls it only after Host.Begin, so a
 * hook the builder sets runs once the scene has woken.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using EduUtils.Visual;
using UnityEngine;

namespace Player
{
    /// <summary>Marks a scene builder: a static method of Scenes named after the game's class.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class GameAttribute : Attribute { }

    /// <summary>
    /// The host's part: builds one game's scene in code, as Unity's scene and inspector would hold it,
    /// and plays it from typed commands.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // With no arguments the program prints usage and every playable name, and exits with
            // 0.
            if (args.Length == 0)
            {
                Console.WriteLine("usage: dotnet run --project player -- <Game> [seed]");
                foreach (string game in Games()) Console.WriteLine("  " + game);
                return 0;
            }
            // The name must match exactly, case included. A method without [Game] is never picked,
            // and no match exits with code 2.
            MethodInfo build = Builder(args[0]);
            if (build == null)
            {
                Console.Error.WriteLine("no game " + args[0]);
                return 2;
            }
            // The seed is 0 when omitted and is read with the invariant culture.
            int seed = args.Length > 1 ? int.Parse(args[1], CultureInfo.InvariantCulture) : 0;
            Run(() => Invoke(build), seed, Console.In, Console.Out);
            return 0;
        }

        public static IEnumerable<string> Games()
        {
            // Names come out in alphabetical order for the usage listing.
            return typeof(Scenes).GetMethods(BindingFlags.Public | BindingFlags.Static)
                .Where(m => m.GetCustomAttribute<GameAttribute>() != null).Select(m => m.Name).OrderBy(n => n);
        }

        static MethodInfo Builder(string game)
        {
            return typeof(Scenes).GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == game && m.GetCustomAttribute<GameAttribute>() != null);
        }

        static void Invoke(MethodInfo build)
        {
            // Each parameter receives Type.Missing, so reflection fills in its declared default;
            // Crush(int rows = 6, int cols = 6), for example, builds a 6 by 6 grid.
            build.Invoke(null, build.GetParameters().Select(p => Type.Missing).ToArray());
        }

        /// <summary>Starts a game by name with its scene's own values: a new scene, the seed, the scene, then Awake.</summary>
        public static void Start(string game, int seed)
        {
            // The lookup runs inside the lambda, so it happens only when Start calls build, after
            // the new scene and the seed are in place.
            Start(() => Invoke(Builder(game)), seed);
        }

        public static void Start(Action build, int seed)
        {
            Host.NewScene();
            // A hook left over from an earlier scene is cleared here; a builder that wants one
            // sets it during build().
            Scenes.AfterStart = null;
            // Seeding before the builder and Begin means random values drawn from here on repeat
            // for the same seed.
            UnityEngine.Random.InitState(seed);
            build();
            Host.Begin();
            if (Scenes.AfterStart != null) Scenes.AfterStart();
        }

        /// <summary>Plays the scene from commands, printing every log line with the simulated time.</summary>
        public static void Run(Action build, int seed, TextReader input, TextWriter output)
        {
            // At simulated time 1.5 an error "x" prints as "[1.50] error: x". Only LogType.Error
            // gets the prefix; other types print the bare message.
            Application.LogCallback print = (message, stack, type) =>
                output.WriteLine("[" + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "] " + (type == LogType.Error ? "error: " : "") + message);
            Application.logMessageReceived += print;
            // AfterStart hooks write through Scenes.Output, so this puts their text in the same
            // stream as the log lines.
            Scenes.Output = output;
            try
            {
                Start(build, seed);
                string line;
                // Reading stops at end of input or as soon as Command returns false.
                while ((line = input.ReadLine()) != null)
                    if (!Command(line.Trim(), output)) break;
            }
            finally
            {
                // Unsubscribing in finally removes the handler even when a command throws, so a
                // later Run does not also print to this writer.
                Application.logMessageReceived -= print;
            }
        }

        /// <summary>Carries out one command; false at quit.</summary>
        public static bool Command(string line, TextWriter output)
        {
            // A null separator array splits on any whitespace, and removing empty entries makes
            // runs of spaces count as one.
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped, and the loop goes on.
            if (words.Length == 0 || words[0].StartsWith("#")) return true;
            string verb = words[0], arg = words.Length > 1 ? words[1] : "";
            GameObject target = null;
            // Only these four verbs name an object. When it is not found, a message is printed and
            // the command is not run.
            if (verb == "click" || verb == "down" || verb == "up" || verb == "show")
            {
                target = Host.Find(arg);
                if (target == null)
                {
                    output.WriteLine("no object " + arg);
                    return true;
                }
            }
            switch (verb)
            {
                case "click": Host.Click(target); break;
                case "down": Host.Down(target); break;
                case "up": Host.Up(target); break;
                case "press": Host.Press(); break;
                case "release": Host.Release(); break;
                // mouse takes x and y as two numbers, for example "mouse 1.5 -2".
                case "mouse": Host.Mouse(Number(words[1]), Number(words[2])); break;
                case "wait": Host.Run(Number(arg)); break;
                case "show": output.WriteLine(Describe(target)); break;
                // Returning false ends Run's loop, and no further input is read.
                case "quit": return false;
                default: output.WriteLine("unknown command " + verb); break;
            }
            return true;
        }

        /// <summary>
        /// The invariant culture makes "0.5" parse the same whatever the machine's locale.
        /// </summary>
        static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        public static string Describe(GameObject go)
        {
            // The result always has the name, activeInHierarchy and world position. After these
            // come the sequence's child index, a z rotation that is not zero, and the colour and
            // sprite name, each only when present.
            string text = go.name + ": active " + go.activeInHierarchy + ", position " + go.transform.position;
            ObjectSequence sequence = go.GetComponent<ObjectSequence>();
            if (sequence != null) text += ", child " + sequence.CurrentChildIndex;
            float z = go.transform.eulerAngles.z;
            if (z != 0) text += ", rotation " + z.ToString("0.00");
            SpriteRenderer r = go.GetComponent<SpriteRenderer>();
            if (r != null) text += ", colour " + r.color;
            if (r != null && r.sprite != null) text += ", sprite " + r.sprite.name;
            return text;
        }
    }
}
