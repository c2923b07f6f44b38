/*
 * Picks one of its sounds at random each time it starts and copies this audio's volume, speed, pan
 * and loop onto that pick first. Only the latest pick is remembered, so Stop reaches that sound
 * alone.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Quasar.Global;

namespace Quasar.Audios
{
    /// <summary>
    /// Sounds of which one, picked at random, plays each time.
    /// </summary>
    public class GroupedAudio : Audio
    {
        private List<SimpleAudio> audios = new List<SimpleAudio>();
        private SimpleAudio current;

        public void AddAudio(SoundEffect soundEffect)
        {
            audios.Add(new SimpleAudio(soundEffect));
        }

        public override void Start()
        {
            if (audios.Count == 0)
                return;
            // Stops the previous pick first so that two picks never overlap.
            Stop();
            // Next(Count) gives 0 to Count-1; with three sounds, index 0, 1 or 2.
            current = audios[GameMath.Random.Next(audios.Count)];
            current.Volume = Volume;
            current.Speed = Speed;
            current.Pan = Pan;
            current.Loop = Loop;
            current.Start();
        }

        public override void Stop()
        {
            if (current != null)
                current.Stop();
        }

        /// <summary>
        /// After this the list is empty, so a later Start returns at its empty check.
        /// </summary>
        public override void Dispose()
        {
            foreach (SimpleAudio audio in audios)
                audio.Dispose();
            audios.Clear();
            current = null;
        }
    }
}
