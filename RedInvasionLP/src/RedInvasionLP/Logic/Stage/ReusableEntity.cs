/*
 * Tracks whether a reusable stage entity is in use. It starts released, a subclass's Init marks it
 * live, and Release or Dispose mark it free again. Dispose calls Release only if the entity is not
 * already released.
 */
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Logic;

namespace RedInvasionLP.Logic.Stage
{
    class ReusableEntity : IReusableEntity
    {
        protected Stage stage;

        public bool Released
        {
            get { return released; }
        }

        public Vector2 Position
        {
            get { return position; }
        }

        bool released;
        protected Vector2 position;

        public ReusableEntity(Stage stage)
        {
            this.stage = stage;
            // A newly built entity counts as free until a subclass calls Init.
            released = true;
        }

        protected void Init()
        {
            released = false;
        }

        public virtual void Release()
        {
            released = true;
        }

        public void Dispose()
        {
            if (!Released)
            {
                Release();
            }
        }
    }
}
