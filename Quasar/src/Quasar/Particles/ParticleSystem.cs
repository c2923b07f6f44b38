using Microsoft.Xna.Framework;
using Quasar.Global;

namespace Quasar.Particles
{
    /// <summary>
    /// An effect of particles loaded by name. The game ships no particle definitions, so every system is the empty
    /// placeholder: its emitters exist when asked for by name and emit nothing.
    /// </summary>
    public class ParticleSystem : Element
    {
        /// <summary>
        /// An unknown name creates a new emitter and keeps it, so the same name always returns the
        /// same emitter.
        /// </summary>
        private ResourceDictionary<ParticleEmitter> emitters = new ResourceDictionary<ParticleEmitter>(name => new ParticleEmitter());

        /// <summary>
        /// The timer the particles live by; the default timer unless set.
        /// </summary>
        public Timer Timer { get; set; }

        public ParticleSystem()
        {
            // Set here so that a system always has a timer before anyone assigns one.
            Timer = Timer.DefaultTimer;
        }

        public static ParticleSystem Load(string name)
        {
            // Every call returns a new system, so two systems loaded by the same name share no
            // emitters.
            return new ParticleSystem();
        }

        public ResourceDictionary<ParticleEmitter> Emitters { get { return emitters; } }

        public ParticleEmitter getEmitter(string name)
        {
            // Same as Emitters[name], and never null.
            return emitters[name];
        }

        public void AddParticleEmitter(ParticleEmitter emitter)
        {
        }

        /// <summary>
        /// Emits a burst of particles at the system, or at the point.
        /// </summary>
        public void Burst()
        {
        }

        public void Burst(Vector3 position)
        {
        }
    }
}
