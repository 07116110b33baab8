using System;
using System.IO;
using EduUtils.Common;
using EduUtils.Interface;
using EduUtils.Visual;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The games' scenes, built in code: one [Game] method a game, named after its class, in the
    /// files of Scenes/. These helpers make the objects the inspector would hold.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>Run by the player once the scene has woken, for scenes that print something then.</summary>
        public static Action AfterStart;
        public static TextWriter Output = Console.Out;

        /// <summary>An empty object at a local position.</summary>
        public static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0)
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        /// <summary>A blank sprite with a box collider of the given size, so it can be clicked.</summary>
        public static GameObject Sprite(string name, GameObject parent = null, float x = 0, float y = 0, float w = 1, float h = 1)
        {
            GameObject go = Obj(name, parent, x, y);
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
            return go;
        }

        public static T Add<T>(GameObject go) where T : Component
        {
            return go.AddComponent<T>();
        }

        /// <summary>A clickable sprite whose states are blank child sprites named name_0, name_1, ...</summary>
        public static ObjectSequence Seq(string name, int count, GameObject parent = null, float x = 0, float y = 0, float w = 1, float h = 1)
        {
            return States(Sprite(name, parent, x, y, w, h), false, Names(name, count));
        }

        /// <summary>A sequence that is only shown, never clicked: like Seq, without a collider.</summary>
        public static ObjectSequence Shown(string name, int count, GameObject parent = null, float x = 0, float y = 0)
        {
            GameObject go = Obj(name, parent, x, y);
            go.AddComponent<SpriteRenderer>();
            return States(go, false, Names(name, count));
        }

        static string[] Names(string name, int count)
        {
            string[] names = new string[count];
            for (int i = 0; i < count; i++) names[i] = name + "_" + i;
            return names;
        }

        /// <summary>Gives the object an ObjectSequence whose states are blank child sprites with the given names, with colliders when clickable.</summary>
        public static ObjectSequence States(GameObject go, bool clickable, params string[] names)
        {
            ObjectSequence sequence = go.AddComponent<ObjectSequence>();
            sequence.children = new GameObject[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                sequence.children[i] = clickable ? Sprite(names[i], go) : Obj(names[i], go);
                if (!clickable) sequence.children[i].AddComponent<SpriteRenderer>();
            }
            return sequence;
        }

        /// <summary>Takes the object out of the running scene: Instantiate copies it in.</summary>
        public static T Prefab<T>(T component) where T : Component
        {
            Host.Prefab(component.gameObject);
            return component;
        }

        public static GameObject Prefab(GameObject go)
        {
            return Host.Prefab(go);
        }

        /// <summary>A particle effect prefab that plays for the given time, then cleans itself up.</summary>
        public static ParticleSystemCleaner Effect(string name, float duration = 0.5f)
        {
            GameObject go = Obj(name);
            go.AddComponent<ParticleSystem>().duration = duration;
            return Prefab(go.AddComponent<ParticleSystemCleaner>());
        }

        /// <summary>A silent clip with the sound list's format.</summary>
        public static AudioClip Clip(string name, float seconds = 0.2f)
        {
            return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);
        }

        /// <summary>The lives, one icon a child.</summary>
        public static LifeHUD Lives(int count = 3, string name = "Lives")
        {
            GameObject hud = Obj(name, null, -6, 4);
            for (int i = 0; i < count; i++) Sprite("Life" + i, hud, i * 0.6f, 0, 0.5f, 0.5f);
            return hud.AddComponent<LifeHUD>();
        }

        /// <summary>The main camera, orthographic, with EDUCam on it.</summary>
        public static Camera Camera()
        {
            GameObject go = Obj("Main Camera", null, 0, 0);
            go.transform.position = new Vector3(0, 0, -10);
            Camera cam = go.AddComponent<Camera>();
            go.AddComponent<EDUCam>();
            return cam;
        }

        /// <summary>The tutorial hand, hidden until a game starts it.</summary>
        public static HelpingHandController Hand(string name = "Hand")
        {
            GameObject go = Obj(name, null, 0, -6);
            go.AddComponent<SpriteRenderer>();
            return go.AddComponent<HelpingHandController>();
        }
    }
}
