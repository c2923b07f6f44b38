/*
 * Wraps one instance of a sound. Start goes through Play, which restarts the sound if it is
 * already playing and not looping. Without a sound effect the instance stays null: Play returns at
 * once, and Stop and IsPlaying check for null.
 */
using Microsoft.Xna.Framework.Audio;

namespace Quasar.Audios
{
    /// <summary>
    /// One sound; starting it again restarts it.
    /// </summary>
    public class SimpleAudio : Audio
    {
        private SoundEffectInstance instance;

        public SimpleAudio(SoundEffect soundEffect)
        {
            if (soundEffect != null)
                instance = soundEffect.CreateInstance();
        }

        public bool IsPlaying { get { return instance != null && instance.State == SoundState.Playing; } }

        public override void Start()
        {
            Play(instance);
        }

        public override void Stop()
        {
            if (instance != null)
                instance.Stop();
        }

        public override void Dispose()
        {
            base.Dispose();
            if (instance != null)
                instance.Dispose();
            // Nulling the instance makes later Start, Stop and IsPlaying act as if there were no
            // sound.
            instance = null;
        }
    }
}
