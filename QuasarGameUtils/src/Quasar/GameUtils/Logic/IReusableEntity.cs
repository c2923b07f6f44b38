using System;

namespace Quasar.GameUtils.Logic
{
    /// <summary>
    /// An entity that a pool hands out again once it is released.
    /// </summary>
    public interface IReusableEntity : IDisposable
    {
        bool Released { get; }

        /// <summary>
        /// The pooled list calls it only when Released is false, before pooling the entity.
        /// </summary>
        void Release();
    }
}
