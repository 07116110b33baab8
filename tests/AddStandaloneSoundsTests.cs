/*
 * Loads the AddStandaloneSounds scene twice and expects one audio-format error per run, then
 * checks that the shared sound list holds clickA and clickB once each and never clickC.
 */
using System.Linq;
using EduUtils.Sound;
using Xunit;

namespace Tests
{
    [Collection("engine")]
    public class AddStandaloneSoundsTests
    {
        [Fact]
        public void AddsValidSoundsOnceAndRefusesTheOther()
        {
            for (int start = 0; start < 2; start++)
                using (Play p = new Play("AddStandaloneSounds", 1))
                    Assert.Single(p.Log, l => l.StartsWith("The sound doesn't has the correct audio format"));
            string[] names = SoundManager.EditorGetSounds.Select(s => s.getAudioClip.name).ToArray();
            Assert.Equal(1, names.Count(n => n == "clickA"));
            Assert.Equal(1, names.Count(n => n == "clickB"));
            Assert.DoesNotContain("clickC", names);
        }
    }
}
