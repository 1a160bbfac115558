/*
 * Plays or stops the sound at audioPath through AudioManager, choosing the action from audioType,
 * looping and play. These fields are hidden from the default inspector. PlayAudio is a
 * parameterless public method, the shape a UnityEvent can call.
 */
using UnityEngine;

public class UnityEventAudioPlayer : MonoBehaviour
{
    [HideInInspector] public AudioCathegory audioType;
    [HideInInspector] public string audioPath;
    [HideInInspector] public bool looping;
    [HideInInspector] public bool play;
    [HideInInspector] public int audioTypeIndex;
    [HideInInspector] public int audioPathIndex;

    public void PlayAudio()
    {
        // For looping SFX, play chooses between starting and stopping the loop; non-looping SFX
        // always plays once and ignores play. MUSIC ignores looping, and any other category does
        // nothing.
        if (audioType == AudioCathegory.SFX)
        {
            if (looping)
            {
                if (play)
                {
                    AudioManager.Instance.PlayLoopingSoundEffect(audioPath, false);
                }
                else
                {
                    AudioManager.Instance.StopLoopingSoundEffect(audioPath);
                }
            }
            else
            {
                AudioManager.Instance.PlaySoundEffect(audioPath, false);
            }
        }
        else if (audioType == AudioCathegory.MUSIC)
        {
            
            if (play)
            {
                AudioManager.Instance.PlayMusic(audioPath);
               
            }
            else
            {
                AudioManager.Instance.StopMusic(audioPath);
            }

        }
    }
}
