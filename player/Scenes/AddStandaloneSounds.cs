using System.Linq;
using EduUtils.Sound;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// On start the scene's sounds join the editor's sound list, each once; a clip of another
        /// format (clickC, 22050 Hz) is refused with an error. The list is printed after start.
        /// </summary>
        [Game]
        public static void AddStandaloneSounds()
        {
            AddStandaloneSounds sounds = Obj("Sounds").AddComponent<AddStandaloneSounds>();
            sounds.sounds = new[] { Clip("clickA"), Clip("clickB"), AudioClip.Create("clickC", 4410, 1, 22050, false) };
            AfterStart = () =>
            {
                string[] listed = SoundManager.EditorGetSounds.Select(s => s.getAudioClip.name).ToArray();
                Output.WriteLine("sounds: " + string.Join(", ", listed));
                Output.WriteLine("not added: " + string.Join(", ", sounds.sounds.Select(c => c.name).Where(n => !listed.Contains(n))));
            };
        }
    }
}
