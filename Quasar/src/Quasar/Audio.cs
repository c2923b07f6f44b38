using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Quasar
{
    /// <summary>
    /// A sound the game plays, with its own volume, speed and pan under the game's sound volume.
    /// </summary>
    public abstract class Audio : IDisposable
    {
        #region Volumes

        private static float soundVolume = 1;
        private static float musicVolume = 1;

        /// <summary>
        /// The volume of every sound, from 0 to 1.
        /// </summary>
        public static float SoundVolume { get { return soundVolume; } set { soundVolume = MathHelper.Clamp(value, 0, 1); } }

        /// <summary>
        /// The volume of the music, from 0 to 1.
        /// </summary>
        public static float MusicVolume { get { return musicVolume; } set { musicVolume = MathHelper.Clamp(value, 0, 1); } }

        #endregion

        #region Properties

        public float Volume { get; set; }

        /// <summary>
        /// How fast the sound plays: 1 as recorded, 2 an octave higher.
        /// </summary>
        public float Speed { get; set; }

        public float Pan { get; set; }

        public bool Loop { get; set; }

        #endregion

        protected Audio()
        {
            Volume = 1;
            Speed = 1;
        }

        public abstract void Start();

        public abstract void Stop();

        /// <summary>
        /// Plays the instance with the audio's settings.
        /// </summary>
        protected void Play(SoundEffectInstance instance)
        {
            // A null instance stands for no sound, so nothing plays.
            if (instance == null)
                return;
            // The audio's own volume is scaled by the shared SoundVolume and clamped only here:
            // Volume 0.5 under SoundVolume 0.8 plays at 0.4.
            instance.Volume = MathHelper.Clamp(Volume * soundVolume, 0, 1);
            // Speed becomes pitch in octaves, as log2 of the speed clamped to -1..1. Speed 2 gives
            // pitch 1 and 0.5 gives -1, so speeds outside 0.5..2 are clipped. Max keeps the log
            // away from zero and negative speeds.
            instance.Pitch = MathHelper.Clamp((float)Math.Log(Math.Max(Speed, 0.01f), 2), -1, 1);
            instance.Pan = MathHelper.Clamp(Pan, -1, 1);
            // A looping instance that is already playing keeps playing with the new settings; a
            // one-shot one restarts from the beginning.
            if (instance.State == SoundState.Playing)
            {
                if (Loop)
                    return;
                instance.Stop();
            }
            instance.IsLooped = Loop;
            instance.Play();
        }

        /// <summary>
        /// The base only stops the sound; subclasses release their instances after calling it.
        /// </summary>
        public virtual void Dispose()
        {
            Stop();
        }
    }
}
