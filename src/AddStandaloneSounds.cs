using UnityEngine;
using EduUtils.Sound;

[ExecuteInEditMode]
public class AddStandaloneSounds : MonoBehaviour
{
    public AudioClip[] sounds;

    void Awake()
    {
        #if UNITY_EDITOR
        for (int i = 0; i < sounds.Length; i++)
        {
            bool found = false;
            FormatValidator formatValidator = new FormatValidator();
            formatValidator.setAudioClip(sounds[i]);
            foreach (SoundClip sound in SoundManager.EditorGetSounds)
            {
                if (sound.getAudioClip.name == sounds[i].name)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                if (formatValidator.isFormatValid())
                {
                    SoundManager.EditorGetSounds.Add(new SoundClip(sounds[i]));
                }
                else
                {
                    Debug.LogError("The sound doesn't has the correct audio format. Please open the editor script and change the audio format.");
                }
            }
        }
#endif
    }

    void Update()
    {
        
    }
}
