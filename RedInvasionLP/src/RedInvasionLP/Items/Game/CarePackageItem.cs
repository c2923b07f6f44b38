/*
 * Drops a care package model from a height of 100 onto its grid cell and marks the landing with
 * particles. The constructor records the stage time at creation. While the package is airborne,
 * each DoUpdate works out its height from the time elapsed since then. When the height reaches
 * zero, DoUpdate switches off the trail emitter, fires a burst and sets onGround, after which the
 * position is never updated again.
 */
using System;
using Quasar.Global;
using Quasar;
using Quasar.Elements;
using Quasar.Meshes;
using Quasar.Particles;
using RedInvasionLP.Logic.Stage;
using Microsoft.Xna.Framework;

namespace RedInvasionLP.Items.Game
{
    class CarePackageItem : RenderItem
    {
        Int2 position;

        Stage stage;

        bool onGround;

        ParticleSystem particles;

        ParticleEmitter trailEmitter;

        float appearTime;

        public Int2 Position
        {
            get { return this.position; }
        }

        public CarePackageItem(Int2 position, Stage stage) : base(MeshManager.Meshes["CarePackage"])
        {
            this.stage = stage;
            this.Mesh.Texture = Quasar.Textures.TextureManager.LoadTexture("Models/CarePackageTex");
            this.Mesh.Shader = Quasar.Shaders.ShaderManager.Shaders["Base"];

            this.position = position;
            this.Diffuse = Vector3.One;
            this.Ambient = this.Diffuse;
            this.Mesh.FirstMaterial.Specular = Vector3.One;
            this.Mesh.FirstMaterial.Shininess = 20;

            // Random yaw between 0 and pi radians, so packages do not all face the same way.
            this.transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, GameMath.Random.NextFloat(0, MathHelper.Pi));

            this.particles = Quasar.Particles.ParticleSystem.Load("CarePackageAppear");
            this.trailEmitter = this.particles.getEmitter("TrailEmitter");

            // The particles run on the stage timer, the same clock that drives the drop.
            this.particles.Timer = this.stage.Timer;
            this.addChild(particles);

            this.appearTime = this.stage.Timer.TotalTimeSeconds;
        }

        protected override void DoUpdate()
        {
            if (!this.onGround)
            {
                // Elapsed stage time is multiplied by 1.3 and clamped to [0, 1], so the factor
                // saturates after about 0.77 s (1 / 1.3).
                float deltaY = GameMath.Interpolate(100.0f, 0.0f, GameMath.Clamp(0.0f, 1.0f, (this.stage.Timer.TotalTimeSeconds - this.appearTime) * 1.3f));
                if (deltaY <= 0.0f)
                {
                    this.trailEmitter.Enabled = false;
                    this.particles.Burst();
                    this.onGround = true;
                }
                // Grid X and Y map to world X and Z at 10 units per cell, so cell (3, 4) sits at
                // (30, height, 40).
                this.Transform.Translation = new Vector3(this.position.X * 10.0f, deltaY, this.position.Y * 10.0f);
            }

            base.DoUpdate();
        }
    }
}
