namespace Quasar.Particles
{
    /// <summary>
    /// A source of particles of a system.
    /// </summary>
    public class ParticleEmitter
    {
        public bool Enabled { get; set; }

        public ParticleEmitter Clone()
        {
            // This is a shallow copy: Enabled is copied, and later changes to either emitter don't
            // reach the other.
            return (ParticleEmitter)MemberwiseClone();
        }
    }
}
