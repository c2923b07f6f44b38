namespace Quasar.Particles
{
    /// <summary>
    /// Places an emitter in a scene, where the element is.
    /// </summary>
    public class EmitterElement : Element
    {
        private ParticleEmitter emitter;

        public ParticleEmitter Emitter { get { return emitter; } }

        /// <summary>
        /// The emitter is held by reference, not copied; pass Clone() to give the element one of
        /// its own.
        /// </summary>
        public EmitterElement(ParticleEmitter emitter)
        {
            this.emitter = emitter;
        }
    }
}
