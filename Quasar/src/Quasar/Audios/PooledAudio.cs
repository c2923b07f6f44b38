/*
 * Plays one sound through a fixed pool of instances, so that the sound can overlap itself. Start
 * goes round the pool from the next slot and takes the first instance that is not playing. When
 * every instance is busy, it takes the next slot. Usage reports the busy share.
 */
using Microsoft.Xna.Framework.Audio;

namespace Quasar.Audios
{
    /// <summary>
    /// A sound that can play several times at once, up to the size of its pool.
    /// </summary>
    public class PooledAudio : Audio
    {
        private SoundEffectInstance[] instances;
        private int next;

        public PooledAudio(SoundEffect soundEffect, int count)
        {
            // With no sound effect the pool is empty, so CreateInstance is never called on null
            // and Start and Stop do nothing.
            instances = new SoundEffectInstance[soundEffect != null ? count : 0];
            for (int i = 0; i < instances.Length; i++)
                instances[i] = soundEffect.CreateInstance();
        }

        /// <summary>
        /// The share of the pool playing now, from 0 to 1.
        /// </summary>
        public float Usage
        {
            get
            {
                // An empty pool counts as full.
                if (instances.Length == 0)
                    return 1;
                int playing = 0;
                foreach (SoundEffectInstance instance in instances)
                    if (instance.State == SoundState.Playing)
                        playing++;
                // For example, 2 of 4 instances playing gives 0.5.
                return playing / (float)instances.Length;
            }
        }

        public override void Start()
        {
            if (instances.Length == 0)
                return;
            for (int i = 0; i < instances.Length; i++)
            {
                // The scan starts at next and wraps: with 4 instances and next at 3, it checks 3,
                // 0, 1, 2.
                SoundEffectInstance instance = instances[(next + i) % instances.Length];
                if (instance.State != SoundState.Playing)
                {
                    // Next moves one past the slot taken: finding slot 0 at i = 1 with next at 3
                    // gives (3 + 1 + 1) % 4 = 1.
                    next = (next + i + 1) % instances.Length;
                    Play(instance);
                    return;
                }
            }
            // Play stops and restarts a playing instance when Loop is off. When Loop is on, it
            // only updates the instance's volume, pitch and pan.
            Play(instances[next]);
            next = (next + 1) % instances.Length;
        }

        public override void Stop()
        {
            foreach (SoundEffectInstance instance in instances)
                instance.Stop();
        }

        public override void Dispose()
        {
            // base.Dispose calls Stop, so every instance is stopped before it is disposed.
            base.Dispose();
            foreach (SoundEffectInstance instance in instances)
                instance.Dispose();
            instances = new SoundEffectInstance[0];
        }
    }
}
