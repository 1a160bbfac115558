/*
 * Timeline clip asset that copies its audio settings into a behaviour when the graph is built.
 * When the clip starts playing, the behaviour plays or stops a sound effect or music track through
 * AudioManager, chosen by category and by the looping and play flags.
 */
using System;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    [Serializable]
    public class AudioPlayer : PlayableAsset
    {
        [HideInInspector]
        public AudioCathegory audioType;

        [HideInInspector]
        public string audioPath;

        [HideInInspector]
        public bool looping;

        [HideInInspector]
        public bool play;

        [HideInInspector]
        public int audioTypeIndex;

        [HideInInspector]
        public int audioPathIndex;

        /// <summary>
        /// Values are copied at graph build, so later edits to the asset do not reach a graph
        /// already built.
        /// </summary>
        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            var playable = ScriptPlayable<AudioPlayerBehaviour>.Create(graph);

            playable.GetBehaviour().audioPath = audioPath;
            playable.GetBehaviour().looping = looping;
            playable.GetBehaviour().play = play;
            playable.GetBehaviour().audioType = audioType;
            return playable;
        }
    }

    public class AudioPlayerBehaviour : PlayableBehaviour
    {
        [HideInInspector]
        public string audioPath;

        public bool looping;

        public bool play;

        public AudioCathegory audioType;

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            // Looping sound effects start or stop by the play flag, while one-shot effects always
            // play and ignore it; music starts or stops by the play flag.
            if (audioType == AudioCathegory.SFX)
            {
                if (looping)
                {
                    if (play)
                    {
                        AudioManager.Instance.PlayLoopingSoundEffect(audioPath);
                    }
                    else
                    {
                        AudioManager.Instance.StopLoopingSoundEffect(audioPath);
                    }
                }
                else
                {
                    AudioManager.Instance.PlaySoundEffect(audioPath);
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
            else if (audioType == AudioCathegory.AMBIENCE)
            {

            }
        }
    }
}
