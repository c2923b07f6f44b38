/*
 * Renders a missile mesh at a fixed height over a Bullet's 2D map position, with its own trail.
 * The constructor clones the particle system's emitter named "Emitter" and registers the clone, so
 * each bullet's trail is separate. Every update moves the mesh to where the bullet is now.
 */
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Meshes;
using Quasar.Particles;
using Quasar.Textures;
using RedInvasionLP.Logic.Stage;

namespace RedInvasionLP.Items.Game
{
    /// <summary>
    /// A projectile in flight at its bullet's position, with its trail.
    /// </summary>
    class BulletItem : RenderItem
    {
        const float FlightHeight = 6;

        Bullet bullet;

        public Bullet Bullet { get { return bullet; } }

        public BulletItem(Bullet bullet, ParticleSystem trailParticles)
            : base(MeshManager.Meshes["Missile"])
        {
            this.bullet = bullet;
            Mesh.Texture = TextureManager.LoadTexture("Models/MissileTex");
            Transform.Scale = new Vector3(0.3f);

            ParticleEmitter trail = trailParticles.Emitters["Emitter"].Clone();
            trail.Enabled = true;
            trailParticles.AddParticleEmitter(trail);
            addChild(new EmitterElement(trail));
            PlaceAtBullet();
        }

        void PlaceAtBullet()
        {
            // Map X and Y become world X and Z.
            Transform.Translation = new Vector3(bullet.Position.X, FlightHeight, bullet.Position.Y);
        }

        protected override void DoUpdate()
        {
            PlaceAtBullet();
            base.DoUpdate();
        }
    }
}
