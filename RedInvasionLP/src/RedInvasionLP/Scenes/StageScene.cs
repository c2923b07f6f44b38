/*
 * Renders and sounds one playable stage. The constructor builds the skybox, camera, light, map,
 * particle systems and audio, then subscribes to the Stage's events, so game logic drives the
 * visuals and sound through these handlers. Spawn events create scene items and keep them in
 * parallel lists. Removal events search those lists for the matching logic object and detach the
 * item from the scene; turret and bullet items are also disposed. Effect events burst a particle
 * system at a world position and play a sound whose volume, pan and pitch come from the camera and
 * the stage's time scale, while voice lines share one throttle. Update keeps a looping sonar
 * running during spy plane activity, and Dispose detaches the handlers it lists, drops the stage
 * and frees the audio objects.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Quasar;
using Quasar.Audios;
using Quasar.Elements;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Particles;
using Quasar.Shaders;
using RedInvasionLP.Config;
using RedInvasionLP.Items.Game;
using RedInvasionLP.Logic;
using RedInvasionLP.Logic.Stage;
using System;
using System.Collections.Generic;

namespace RedInvasionLP.Scenes
{
    class StageScene : Scene
    {
        /// <summary>
        /// Logic model whose events feed this scene; Dispose sets it to null after detaching
        /// handlers.
        /// </summary>
        private Stage stage;
        private Light light;
        private GameCamera gameCamera;

        /// <summary>
        /// Exposes the camera that the constructor also makes the scene's active Camera.
        /// </summary>
        public GameCamera GameCamera
        {
            get { return gameCamera; }
        }

        /// <summary>
        /// Scene items paired with their logic objects. Spawn handlers append here. Removal
        /// handlers scan linearly for the item whose Enemy, Turret or Bullet reference equals the
        /// removed one, so removal cost grows with list length. Care packages are matched by grid
        /// cell instead of by reference.
        /// </summary>
        private List<EnemyItem> enemies = new List<EnemyItem>();
        private List<TurretItem> turrets = new List<TurretItem>();
        private List<BulletItem> bullets = new List<BulletItem>();
        private List<CarePackageItem> carePackages = new List<CarePackageItem>();

        // VFX
        ParticleSystem turretAppearParticles;
        /// <summary>
        /// Each system is loaded by name in the constructor, given the stage's Timer and added to
        /// the scene. Handlers call Burst at world positions where one grid cell spans 10 units.
        /// </summary>
        ParticleSystem explosionParticles, napalmParticles, smallExplosionParticles, enemyFrozenParticles;
        ParticleSystem shotFiredParticles;
        ParticleSystem enemyHitParticles, missileParticles, experienceParticles, levelUpParticles, upgradeParticles, bombardmentParticles,
            freezeTurretParticles;
        ParticleSystem harvestParticles;

        /// <summary>
        /// Sounds built with a count argument are PooledAudio; PlayOneShot lowers their volume by
        /// their Usage. GroupedAudio fields hold several clips added one by one with AddAudio.
        /// </summary>
        PooledAudio plantTurretSound, antiAirTurretSound, artilleryTurretSound, cannonTurretSound, freezeTurretSound,
            gatlingTurretSound, radarTurretSound, standardTurretSound, upgradeSound, enemyReachedBaseSound;
        SimpleAudio carePackagePickSound, carePackageDropSound, harvestSound, levelUpSound, explosionBigSound, airstrikeSound;
        PooledAudio explosionSound;
        SimpleAudio explosionSmallSound, sonarSound;
        SimpleAudio cantPlacePurchaseTurretSound;
        GroupedAudio hitSound;
        SimpleAudio packageAirstrikeVoice, packageEMPVoice, packageExperienceVoice, packageMoneyVoice,
            packageMortarVoice, packageSpyPlaneVoice;
        GroupedAudio upgradeVoice, upgradeReadyVoice, turretSoldVoice, carePackageVoice, energyFullVoice;
        SimpleAudio cantBuildVoice, notEnoughMoneyVoice;

        /// <summary>
        /// Default-timer TotalTime at which PlayVoice last started a voice. It starts at 0, so the
        /// first voice can play once TotalTime exceeds 2000.
        /// </summary>
        long lastVoiceTime = 0;

        public StageScene(Stage stage)
        {
            this.stage = stage;
            gameCamera = new GameCamera(this.stage, GameConfig.CameraMode);

            // Skybox cube drawn with the SimpleSkybox shader, with no ambient term and a
            // blue-green diffuse tint.
            Cube c = new Cube();
            c.Shader = ShaderManager.Shaders["SimpleSkybox"];
            c.Ambient = new Vector3(0, 0f, 0f);
            c.Diffuse = new Vector3(0, 0.4f, 0.6f);
            RenderItem sky = new RenderItem(c);
            // Uses the larger map side, times 10 world units per cell, doubled. A 30 by 20 map
            // gives 30 * 10 * 2 = 600 on every axis.
            sky.Transform.Scale = new Vector3(this.stage.Map.Definition.Size.X > this.stage.Map.Definition.Size.Y ? this.stage.Map.Definition.Size.X * 10 * 2: this.stage.Map.Definition.Size.Y * 10 * 2);
            // Centres the sky over the map at half of each side in world units, so a 30 by 20 map
            // gives (150, 0, 100).
            sky.Transform.Translation = new Vector3(this.stage.Map.Definition.Size.X * 10 / 2, 0,this.stage.Map.Definition.Size.Y  * 10 / 2); 
            Add(sky);

            gameCamera = new GameCamera(this.stage, GameConfig.CameraMode);
            // Makes this camera the scene's view and adds it as an item so it updates with the
            // scene. getSoundVolume and getSoundPan query this instance.
            Camera = gameCamera;
            Add(gameCamera);
            light = new Light(Vector3.One);
            light.Attenuation = new Vector3(1, 0, 0);

            // Position and colours come from the level definition, so each level supplies its own
            // lighting.
            LightSetting setting = this.stage.LevelDefinition.LightSetting;
            light.Transform.Translation = setting.Translation;
            light.Diffuse = setting.Diffuse;
            light.Specular = setting.Specular;
            light.Ambient = setting.Ambient;
            addLight(light);

            // The map item is added before the particle systems and unit items.
            Add(new MapItem(this.stage));

            // Every system gets the stage's Timer, so its particles advance on stage time rather
            // than on a timer of its own.
            turretAppearParticles = ParticleSystem.Load("TurretAppear");
            turretAppearParticles.Timer = this.stage.Timer;
            Add(turretAppearParticles);

            explosionParticles = ParticleSystem.Load("Explosion");
            explosionParticles.Timer = this.stage.Timer;
            Add(explosionParticles);

            experienceParticles = ParticleSystem.Load("Experience");
            experienceParticles.Timer = this.stage.Timer;
            Add(experienceParticles);

            napalmParticles = ParticleSystem.Load("Napalm");
            napalmParticles.Timer = this.stage.Timer;
            Add(napalmParticles);

            levelUpParticles = ParticleSystem.Load("LevelUp");
            levelUpParticles.Timer = this.stage.Timer;
            Add(levelUpParticles);

            upgradeParticles = ParticleSystem.Load("Upgrade");
            upgradeParticles.Timer = this.stage.Timer;
            Add(upgradeParticles);

            bombardmentParticles = ParticleSystem.Load("Bombardment");
            bombardmentParticles.Timer = this.stage.Timer;
            Add(bombardmentParticles);

            smallExplosionParticles = ParticleSystem.Load("SmallExplosion");
            smallExplosionParticles.Timer = this.stage.Timer;
            Add(smallExplosionParticles);

            shotFiredParticles = ParticleSystem.Load("ShotFired");
            shotFiredParticles.Timer = this.stage.Timer;
            Add(shotFiredParticles);

            enemyHitParticles = ParticleSystem.Load("EnemyHit");
            enemyHitParticles.Timer = this.stage.Timer;
            Add(enemyHitParticles);

            enemyFrozenParticles = ParticleSystem.Load("Freeze");
            enemyFrozenParticles.Timer = this.stage.Timer;
            Add(enemyFrozenParticles);

            freezeTurretParticles = ParticleSystem.Load("FreezeTurret");
            freezeTurretParticles.Timer = this.stage.Timer;
            Add(freezeTurretParticles);

            harvestParticles = ParticleSystem.Load("Harvest");
            harvestParticles.Timer = this.stage.Timer;
            Add(harvestParticles);

            missileParticles = ParticleSystem.Load("Missile");
            missileParticles.Timer = this.stage.Timer;
            // Both missile emitters start switched off. This system is then handed to every
            // BulletItem created in stage_OnBulletSpawn.
            ParticleEmitter em2 = missileParticles.Emitters["Emitter2"];
            ParticleEmitter em1 = missileParticles.Emitters["Emitter"];
            em2.Enabled = false;
            em1.Enabled = false;
            Add(missileParticles);

            // Handlers are attached before the loop below builds items for turrets that already
            // exist when the scene is constructed.
            this.stage.OnEnemySpawn += stage_OnEnemySpawn;
            this.stage.OnEnemyDie += stage_OnEnemyDie;
            this.stage.OnEnemyReachedBase += stage_OnEnemyReachedBase;
            this.stage.OnEnemyRemoved += stage_OnEnemyRemoved;
            this.stage.OnEnemyDamaged += stage_OnEnemyDamaged;

            this.stage.OnAirStrikeHit += stage_OnAirstrikeHit;
            this.stage.OnBombardmentHit += stage_OnBombardmentHit;
            this.stage.OnEMPHit += stage_OnEMPHit;
            this.stage.OnCarePackageExperience += stage_OnExperience;

            this.stage.OnEnemyFrozen += stage_OnEnemyFrozen;
            this.stage.OnDropCarePackage += stage_OnDropCarePackage;
            this.stage.OnCarePackagePick += stage_OnCarePackagePick;
            this.stage.OnTurretLevelUp += stage_OnTurretLevelUp;
            this.stage.OnTurretUpgraded += stage_OnTurretUpgraded;

            this.stage.OnTurretNotUpgraded += stage_OnTurretNotUpgraded;
            this.stage.OnTurretHarvest += stage_OnTurretHarvest;
            this.stage.OnTurretReceiveResources += stage_OnTurretReceiveResources;
            this.stage.Player.OnCantPlacePurchaseTurret += stage_OnCantPlacePurchaseTurret;
            this.stage.OnTurretSpawn += stage_OnTurretSpawn;
            this.stage.OnTurretRemoved += stage_OnTurretRemoved;
            this.stage.OnTurretShot += stage_OnTurretShot;

            // Freeze turrets get the FreezeTurret particles and every other type gets the
            // ShotFired particles. stage_OnTurretSpawn applies the same choice.
            foreach (Turret t in this.stage.Turrets)
            {
                TurretItem ti = new TurretItem(t, t.TurretType == Turret.TurretTypes.Freeze ? freezeTurretParticles : shotFiredParticles);
                Add(ti);
                turrets.Add(ti);
            }

            this.stage.OnBulletSpawn += stage_OnBulletSpawn;
            this.stage.OnBulletRemoved += stage_OnBulletRemoved;

            // These items take only the stage and are kept in no list, so no handler here removes
            // them.
            Add(new PlayerItem(this.stage));
            Add(new TurretPreviewItem(this.stage));
            Add(new AbsorbedResourcesItem(this.stage));
            Add(new ShadowsItem(this.stage));

            // Clips are looked up by key in SoundEffectManager. A key that is not present makes
            // the dictionary indexer throw during construction.
            plantTurretSound = new PooledAudio(SoundEffectManager.SoundEffects["Turret/Plant"], 5);
            antiAirTurretSound = new PooledAudio(SoundEffectManager.SoundEffects["Turret/AntiAir"], 3);
            artilleryTurretSound = new PooledAudio(SoundEffectManager.SoundEffects["Turret/Artillery"], 3);
            cannonTurretSound = new PooledAudio(SoundEffectManager.SoundEffects["Turret/Cannon"], 3);
            freezeTurretSound = new PooledAudio(SoundEffectManager.SoundEffects["Turret/Freeze"], 3);
            gatlingTurretSound = new PooledAudio(SoundEffectManager.SoundEffects["Turret/Gatling"], 3);
            radarTurretSound = new PooledAudio(SoundEffectManager.SoundEffects["Turret/Radar"], 2);
            standardTurretSound = new PooledAudio(SoundEffectManager.SoundEffects["Turret/Standard"], 5);
            enemyReachedBaseSound = new PooledAudio(SoundEffectManager.SoundEffects["ExplosionMid"], 3);
            carePackagePickSound = new SimpleAudio(SoundEffectManager.SoundEffects["ItemPickup"]);
            carePackageDropSound = new SimpleAudio(SoundEffectManager.SoundEffects["CarePackageDrop"]);
            harvestSound = new SimpleAudio(SoundEffectManager.SoundEffects["Turret/Harvest"]);
            levelUpSound = new SimpleAudio(SoundEffectManager.SoundEffects["Turret/UpgradeAvailable"]);
            upgradeSound = new PooledAudio(SoundEffectManager.SoundEffects["Turret/Upgrade"], 3);
            sonarSound = new SimpleAudio(SoundEffectManager.SoundEffects["Turret/Radar"]);
            // Looping, so the Start that Update calls each frame keeps one continuous sonar
            // running while a spy plane is active.
            sonarSound.Loop = true;
            explosionBigSound = new SimpleAudio(SoundEffectManager.SoundEffects["ExplosionBig"]);
            airstrikeSound = new SimpleAudio(SoundEffectManager.SoundEffects["AirStrike"]);
            cantPlacePurchaseTurretSound = new SimpleAudio(SoundEffectManager.SoundEffects["Locked"]);
            explosionSound = new PooledAudio(SoundEffectManager.SoundEffects["ExplosionMid"], 5);
            explosionSmallSound = new SimpleAudio(SoundEffectManager.SoundEffects["ExplosionSmall"]);
            // Three hit clips share one GroupedAudio that PlayOneShot drives like any other Audio.
            hitSound = new GroupedAudio();
            hitSound.AddAudio(SoundEffectManager.SoundEffects["Enemy/EnemyHit1"]);
            hitSound.AddAudio(SoundEffectManager.SoundEffects["Enemy/EnemyHit2"]);
            hitSound.AddAudio(SoundEffectManager.SoundEffects["Enemy/EnemyHit3"]);

            packageAirstrikeVoice = new SimpleAudio(SoundEffectManager.SoundEffects["Voices/PackageAirstrike"]);
            packageEMPVoice = new SimpleAudio(SoundEffectManager.SoundEffects["Voices/PackageEMP"]);
            packageExperienceVoice = new SimpleAudio(SoundEffectManager.SoundEffects["Voices/PackageExperience"]);
            packageMoneyVoice = new SimpleAudio(SoundEffectManager.SoundEffects["Voices/PackageMoney"]);
            packageMortarVoice = new SimpleAudio(SoundEffectManager.SoundEffects["Voices/PackageMortar"]);
            packageSpyPlaneVoice = new SimpleAudio(SoundEffectManager.SoundEffects["Voices/PackageSpyPlane"]);
            carePackageVoice = new GroupedAudio();
            carePackageVoice.AddAudio(SoundEffectManager.SoundEffects["Voices/CarePackageIncoming1"]);
            carePackageVoice.AddAudio(SoundEffectManager.SoundEffects["Voices/CarePackageIncoming2"]);
            energyFullVoice = new GroupedAudio();
            energyFullVoice.AddAudio(SoundEffectManager.SoundEffects["Voices/EnergyFull1"]);
            energyFullVoice.AddAudio(SoundEffectManager.SoundEffects["Voices/EnergyFull2"]);
            upgradeReadyVoice = new GroupedAudio();
            upgradeReadyVoice.AddAudio(SoundEffectManager.SoundEffects["Voices/UpgradeReady1"]);
            upgradeReadyVoice.AddAudio(SoundEffectManager.SoundEffects["Voices/UpgradeReady2"]);
            upgradeReadyVoice.AddAudio(SoundEffectManager.SoundEffects["Voices/UpgradeReady3"]);
            turretSoldVoice = new GroupedAudio();
            turretSoldVoice.AddAudio(SoundEffectManager.SoundEffects["Voices/Sold1"]);
            turretSoldVoice.AddAudio(SoundEffectManager.SoundEffects["Voices/Sold2"]);
            turretSoldVoice.AddAudio(SoundEffectManager.SoundEffects["Voices/Sold3"]);
            upgradeVoice = new GroupedAudio();
            upgradeVoice.AddAudio(SoundEffectManager.SoundEffects["Voices/Upgrade1"]);
            upgradeVoice.AddAudio(SoundEffectManager.SoundEffects["Voices/Upgrade2"]);
            upgradeVoice.AddAudio(SoundEffectManager.SoundEffects["Voices/Upgrade3"]);
            cantBuildVoice = new SimpleAudio(SoundEffectManager.SoundEffects["Voices/CantBuildHere"]);
            notEnoughMoneyVoice = new SimpleAudio(SoundEffectManager.SoundEffects["Voices/NotEnoughMoney"]);

            // Starts the "Game" song list on the shared jukebox once the scene is built.
            Quasar.GameUtils.Audio.XACTJukebox.Instance.StartSonglist("Game");
        }

        /// <summary>
        /// Voice throttle: a voice starts only if more than 2000 units of the default timer's
        /// TotalTime have passed since the last one started and the stage reports
        /// IsInPlayableState. Example: last voice at 5000, so a request at 6500 is dropped and one
        /// at 7100 plays and sets lastVoiceTime to 7100. Dropped requests are not queued. The
        /// default timer is used, not the stage timer.
        /// </summary>
        private void PlayVoice(Audio audio)
        {
            if (Quasar.Global.Timer.DefaultTimer.TotalTime - lastVoiceTime > 2000 && stage.IsInPlayableState)
            {
                audio.Start();
                lastVoiceTime = Quasar.Global.Timer.DefaultTimer.TotalTime;
            }
        }

        private void stage_OnTurretReceiveResources(Turret turret, Enemy enemy)
        {
            // The voice is requested only when the turret IsFilled and the WaveManager is not
            // Finished. PlayVoice can still drop it.
            if (turret.IsFilled && !stage.WaveManager.Finished)
                PlayVoice(energyFullVoice);
        }

        private void stage_OnTurretHarvest(Turret obj)
        {
            // Burst one unit above the ground at the turret's position. Turret positions are 2D,
            // and their Y maps to world Z.
            harvestParticles.Burst(new Vector3(obj.Position.X, 1, obj.Position.Y));
            // Pitch varies randomly between 0.9 and 1.1. Unlike getSoundSpeed, this ignores the
            // stage's time scale.
            harvestSound.Speed = 1f + Quasar.Global.GameMath.Random.NextFloat(-0.1f, 0.1f);
            harvestSound.Start();
        }

        /// <summary>
        /// Positional playback. Volume comes from the camera for the ground point, and nothing
        /// starts when it is 0. For PooledAudio the volume is then scaled by (1 - Usage), so volume
        /// 0.8 with Usage 0.25 gives 0.6. Pitch comes from getSoundSpeed and pan from getSoundPan.
        /// Volume, pitch and pan are written onto the shared audio object, so they stay set until
        /// the next assignment.
        /// </summary>
        private void PlayOneShot(Audio audio, Vector2 pos)
        {
            audio.Volume = getSoundVolume(pos);

            if (audio.Volume > 0f)
            {
                if(audio is PooledAudio)
                {
                    PooledAudio pooledAudio = (audio as PooledAudio);
                    audio.Volume *= (1 - pooledAudio.Usage);
                }
                audio.Speed = getSoundSpeed();
                audio.Pan = getSoundPan(pos);
                audio.Start();
            }
        }

        private void stage_OnTurretUpgraded(Turret obj)
        {
            PlayVoice(upgradeVoice);
            // Played directly rather than through PlayOneShot, so no distance volume or pan
            // applies. Only pitch follows getSoundSpeed.
            upgradeSound.Speed = getSoundSpeed();
            upgradeSound.Start();
            this.upgradeParticles.Burst(new Vector3(obj.Position.X, 0, obj.Position.Y));
        }

        private void stage_OnTurretNotUpgraded(Turret obj)
        {
            PlayVoice(notEnoughMoneyVoice);
            // The Locked sound is reused here, with pitch from getSoundSpeed.
            cantPlacePurchaseTurretSound.Speed = getSoundSpeed();
            cantPlacePurchaseTurretSound.Start();
        }

        /// <summary>
        /// Finds the care package item on the picked cell by comparing its Position with cell. For
        /// a match it requests the voice for the package type, takes the item out of the list and
        /// the scene, and plays the pickup sound. A package type missing from the switch gets no
        /// voice but is still removed. When no item sits on the cell, nothing plays.
        /// </summary>
        private void stage_OnCarePackagePick(Int2 cell, CarePackages packageType)
        {
            if (carePackages.Count > 0)
            {
                for(int i = 0; i < carePackages.Count;i++)
                {
                    if(carePackages[i].Position == cell)
                    {
                        switch(packageType)
                        {
                            case CarePackages.AirStrike:
                                PlayVoice(packageAirstrikeVoice);
                                break;
                            case CarePackages.Bombardment:
                                PlayVoice(packageMortarVoice);
                                break;
                            case CarePackages.EMP:
                                PlayVoice(packageEMPVoice);
                                break;
                            case CarePackages.Experience:
                                PlayVoice(packageExperienceVoice);
                                break;
                            case CarePackages.Money:
                                PlayVoice(packageMoneyVoice);
                                break;
                            case CarePackages.SpyPlane:
                                PlayVoice(packageSpyPlaneVoice);
                                break;
                        }

                        CarePackageItem carePackage = carePackages[i];
                        carePackages.RemoveAt(i);
                        Remove(carePackage);
                        carePackagePickSound.Start();
                    }
                }
            }
        }

        private void stage_OnDropCarePackage(Int2 cell, CarePackages packageType)
        {
            // Grid cell to world: one cell spans 10 units, so cell (3, 4) lands at (30, 40).
            Vector2 position = new Vector2(cell.X * 10, cell.Y * 10);
            carePackageDropSound.Pan = getSoundPan(position);
            carePackageDropSound.Speed = getSoundSpeed();
            // Volume is pinned to 1 instead of coming from getSoundVolume, so the drop is heard at
            // full volume wherever the camera is. Pan still follows the position.
            carePackageDropSound.Volume = 1;
            carePackageDropSound.Start();

            PlayVoice(carePackageVoice);
            // The new item is tracked so stage_OnCarePackagePick can find it by cell.
            CarePackageItem item = new CarePackageItem(cell, stage);
            Add(item);
            carePackages.Add(item);
        }

        private void stage_OnEnemyFrozen(Enemy obj)
        {
            // Flying enemies get the burst at height 10 and ground enemies at 0.2.
            enemyFrozenParticles.Burst(new Vector3(obj.Position.X, (obj.IsFlying ? 10f : 0.2f), obj.Position.Y));
        }

        /// <summary>
        /// Lifts the ground position to 3D with y = 0 and asks the camera for a relative volume.
        /// Both bounds scale with the player's CursorSpeed, so CursorSpeed 1.5 gives 90 and 150.
        /// Callers treat 0 or less as inaudible.
        /// </summary>
        private float getSoundVolume(Vector2 pos)
        {
            Vector3 pos3 = new Vector3(pos.X, 0f, pos.Y);
            return gameCamera.RelativeSoundVolume(pos3, false, 60 * stage.Player.CursorSpeed, 100 * stage.Player.CursorSpeed);
        }

        /// <summary>
        /// At a stage TimeScale up to 1.01, pitch is random between 0.85 and 1.15 so repeated
        /// sounds differ. Above that, every sound gets a fixed 1.8 with no variation; TimeScale 2,
        /// for example, yields 1.8.
        /// </summary>
        private float getSoundSpeed()
        {
            if (stage.Timer.TimeScale <= 1.01f)
                return 1f + Quasar.Global.GameMath.Random.NextFloat(-0.15f, 0.15f);
            else
                return 1.8f;
        }

        /// <summary>
        /// Pan for a ground position. Its two bounds are 30 and 60 times CursorSpeed, so
        /// CursorSpeed 1 gives 30 and 60.
        /// </summary>
        private float getSoundPan(Vector2 pos)
        {
            Vector3 pos3 = new Vector3(pos.X, 0f, pos.Y);
            return gameCamera.RelativeSoundPan(pos3, 30 * stage.Player.CursorSpeed, 60 * stage.Player.CursorSpeed);
        }

        /// <summary>
        /// Chooses the shot sound by turret type. Flak shares the Gatling pool and Bazooka shares
        /// the AntiAir pool. A type not listed plays nothing. All shots go through PlayOneShot, so
        /// out-of-hearing turrets start no sound.
        /// </summary>
        private void stage_OnTurretShot(Turret obj)
        {
            switch (obj.TurretType)
            {
                case Turret.TurretTypes.AntiAir:
                    PlayOneShot(antiAirTurretSound, obj.Position);
                    break;
                case Turret.TurretTypes.Flak:
                    PlayOneShot(gatlingTurretSound, obj.Position);
                    break;
                case Turret.TurretTypes.Artillery:
                    PlayOneShot(artilleryTurretSound, obj.Position);
                    break;
                case Turret.TurretTypes.Standard:
                    PlayOneShot(standardTurretSound, obj.Position);
                    break;
                case Turret.TurretTypes.Cannon:
                    PlayOneShot(cannonTurretSound, obj.Position);
                    break;
                case Turret.TurretTypes.Bazooka:
                    PlayOneShot(antiAirTurretSound, obj.Position);
                    break;
                case Turret.TurretTypes.Freeze:
                    PlayOneShot(freezeTurretSound, obj.Position);
                    break;
                case Turret.TurretTypes.Gatling:
                    PlayOneShot(gatlingTurretSound, obj.Position);
                    break;
                case Turret.TurretTypes.Radar:
                    PlayOneShot(radarTurretSound, obj.Position);
                    break;
            }
        }

        /// <summary>
        /// A false argument requests the not-enough-money voice and true requests the can't-build
        /// voice. The Locked sound plays in both cases, even when PlayVoice drops the voice.
        /// </summary>
        private void stage_OnCantPlacePurchaseTurret(bool cantPlace)
        {
            if (!cantPlace)
                PlayVoice(notEnoughMoneyVoice);
            else
                PlayVoice(cantBuildVoice);

            cantPlacePurchaseTurretSound.Start();
        }

        /// <summary>
        /// Returns early when the enemy is out of hearing, which skips the hit particles too. The
        /// burst sits at height 2, or 12 for flying enemies.
        /// </summary>
        private void stage_OnEnemyDamaged(Enemy obj)
        {
            float vol = getSoundVolume(obj.Position);
            if (vol <= 0f)
                return;

            PlayOneShot(hitSound, obj.Position);
            enemyHitParticles.Burst(new Vector3(obj.Position.X, 2 + (obj.IsFlying ? 10 : 0), obj.Position.Y));
        }

        private void stage_OnEnemyDie(Enemy obj)
        {
            // A ground enemy gets the big explosion only when the random float exceeds 0.9, about
            // one death in ten. Its particles burst first and its sound is skipped when inaudible.
            // Flying enemies and all other ground deaths get the small explosion, at height 10
            // when flying.
            if (!obj.IsFlying && GameMath.Random.NextFloat() > 0.9f)
            {
                explosionParticles.Burst(new Vector3(obj.Position.X, 0, obj.Position.Y));
                float vol = getSoundVolume(obj.Position);
                if (vol <= 0f)
                    return;
                PlayOneShot(explosionSound, obj.Position);
            }
            else
            {
                PlayOneShot(explosionSmallSound, obj.Position);
                smallExplosionParticles.Burst(new Vector3(obj.Position.X, (obj.IsFlying ? 10 : 0), obj.Position.Y));
            }
        }

        private void stage_OnTurretLevelUp(Turret turret)
        {
            // The voice is throttled, but the level-up sound and particles play on every call.
            PlayVoice(upgradeReadyVoice);
            levelUpSound.Speed = getSoundSpeed();
            levelUpSound.Start();
            levelUpParticles.Burst(new Vector3(turret.Position.X, 0, turret.Position.Y));
        }

        private void stage_OnExperience(Int2 cell)
        {
            // The level-up sound is reused for experience packages, and the particles burst at the
            // cell's world position.
            levelUpSound.Speed = getSoundSpeed();
            levelUpSound.Start();
            experienceParticles.Burst(new Vector3(cell.X * 10, 0, cell.Y * 10));
        }

        private void stage_OnAirstrikeHit(Int2 cell)
        {
            // Played without distance volume or pan; napalm particles mark the struck cell.
            airstrikeSound.Speed = getSoundSpeed();
            airstrikeSound.Start();
            napalmParticles.Burst(new Vector3(cell.X * 10, 0, cell.Y * 10));
        }

        private void stage_OnBombardmentHit(Int2 cell)
        {
            // Plays two sounds: the big explosion without attenuation, plus the pooled mid
            // explosion through PlayOneShot at the cell's position.
            explosionBigSound.Speed = getSoundSpeed();
            explosionBigSound.Start();
            PlayOneShot(explosionSound, new Vector2(cell.X * 10, cell.Y * 10));
            bombardmentParticles.Burst(new Vector3(cell.X * 10, 0, cell.Y * 10));
        }

        private void stage_OnEnemyReachedBase(Enemy enemy)
        {
            // enemyReachedBaseSound is its own pool built on the ExplosionMid clip, separate from
            // explosionSound.
            PlayOneShot(enemyReachedBaseSound, enemy.Position);
            explosionParticles.Burst(new Vector3(enemy.Position.X, 0, enemy.Position.Y));
        }

        private void stage_OnEMPHit(Int2 cell)
        {
            // The freeze turret pool is reused for the EMP and started without distance volume.
            freezeTurretSound.Speed = getSoundSpeed();
            freezeTurretSound.Start();

            // Bursts freeze particles over a 4 by 4 block using offsets -2 to 1 on each axis, 16
            // bursts in all. For cell (10, 10) this covers cells 8 to 11 on each axis, which is
            // world 80 to 110.
            for (int x = -2; x < 2; x++)
            {
                for (int y = -2; y < 2; y++)
                {
                    Int2 target = cell + new Int2(x, y);
                    freezeTurretParticles.Burst(new Vector3(target.X * 10, 0, target.Y * 10));
                }
            }
        }

        /// <summary>
        /// A removal for an enemy with no item does nothing. A match is taken out of both the list
        /// and the scene.
        /// </summary>
        private void stage_OnEnemyRemoved(Enemy obj)
        {
            EnemyItem item = null;

            foreach (EnemyItem enemyItem in enemies)
                if (enemyItem.Enemy == obj)
                {
                    item = enemyItem;
                    break;
                }

            if (item != null)
            {
                enemies.Remove(item);
                Remove(item);
            }
        }

        /// <summary>
        /// The explosion bursts at the item's world translation, read before the item is removed
        /// and disposed. Dispose comes last, so nothing uses the item after it. explosionSound
        /// starts without distance volume or pan.
        /// </summary>
        private void stage_OnTurretRemoved(Turret obj)
        {
            TurretItem item = null;

            foreach (TurretItem turretItem in turrets)
                if (turretItem.Turret == obj)
                {
                    item = turretItem;
                    break;
                }

            if (item != null)
            {
                PlayVoice(turretSoldVoice);
                explosionParticles.Burst(item.Transform.WorldTranslation);
                turrets.Remove(item);
                Remove(item);
                explosionSound.Start();
                item.Dispose();
            }
        }

        /// <summary>
        /// A bullet with no item is ignored. For a match, Enabled is cleared first, then the item
        /// leaves the list and the scene and is disposed.
        /// </summary>
        private void stage_OnBulletRemoved(Bullet obj)
        {
            BulletItem item = null;

            foreach (BulletItem bulletItem in bullets)
                if (bulletItem.Bullet == obj)
                {
                    item = bulletItem;
                    break;
                }

            if (item != null)
            {
                item.Enabled = false;
                bullets.Remove(item);
                Remove(item);
                item.Dispose();
            }
        }

        /// <summary>
        /// Each bullet item receives the shared missile particle system.
        /// </summary>
        private void stage_OnBulletSpawn(Bullet obj)
        {
            BulletItem item = new BulletItem(obj, missileParticles);
            Add(item);
            bullets.Add(item);
        }

        private void stage_OnTurretSpawn(Turret obj)
        {
            TurretItem item = new TurretItem(obj, obj.TurretType == Turret.TurretTypes.Freeze ? freezeTurretParticles : shotFiredParticles);
            Add(item);
            turrets.Add(item);
            // The appear burst uses the item's local Translation, right after the TurretItem is
            // constructed.
            turretAppearParticles.Burst(item.Transform.Translation);
            plantTurretSound.Speed = getSoundSpeed();
            plantTurretSound.Start();
        }

        /// <summary>
        /// Wraps the enemy in an EnemyItem, adds it to the scene and records it for
        /// stage_OnEnemyRemoved.
        /// </summary>
        private void stage_OnEnemySpawn(Enemy obj)
        {
            getSoundVolume(obj.Position);
            EnemyItem item = new EnemyItem(obj);
            Add(item);
            enemies.Add(item);
        }

        /// <summary>
        /// Sonar volume is 1 only while StageState is Playing and 0 in any other state. Its speed
        /// is derived from the stage TimeScale through GameMath.Clamp with the values 0 and 1.8.
        /// Start is called every frame while IsSpyPlaneActive and Stop is called otherwise. This
        /// runs before base.Update updates the scene items.
        /// </summary>
        public override void Update()
        {
            sonarSound.Volume = stage.StageState == StageState.Playing ? 1 : 0;
            sonarSound.Speed = (float)Quasar.Global.GameMath.Clamp(0, 1.8f, stage.Timer.TimeScale);
            if (stage.IsSpyPlaneActive)
                sonarSound.Start();
            else
                sonarSound.Stop();

            base.Update();
        }

        public override void Render()
        {
            base.Render();
        }

        /// <summary>
        /// Detaches the listed handlers from the stage and the player, then clears stage. Each
        /// audio field goes through FreeSound and is set to null only when it was non-null and got
        /// disposed. base.Dispose runs last.
        /// </summary>
        public override void Dispose()
        {
            stage.OnEnemySpawn -= stage_OnEnemySpawn;
            stage.OnEnemyDie -= stage_OnEnemyDie;
            stage.OnEnemyRemoved -= stage_OnEnemyRemoved;
            stage.OnEnemyDamaged -= stage_OnEnemyDamaged;
            stage.OnEnemyReachedBase -= stage_OnEnemyReachedBase;
            stage.OnAirStrikeHit -= stage_OnAirstrikeHit;
            stage.OnBombardmentHit -= stage_OnBombardmentHit;
            stage.OnEMPHit -= stage_OnEMPHit;
            stage.OnEnemyFrozen -= stage_OnEnemyFrozen;
            stage.OnDropCarePackage -= stage_OnDropCarePackage;
            stage.OnTurretSpawn -= stage_OnTurretSpawn;
            stage.OnTurretRemoved -= stage_OnTurretRemoved;
            stage.OnTurretShot -= stage_OnTurretShot;
            stage.Player.OnCantPlacePurchaseTurret -= stage_OnCantPlacePurchaseTurret;
            stage = null;

            if (FreeSound(airstrikeSound))
                airstrikeSound = null;

            if (FreeSound(explosionBigSound))
                explosionBigSound = null;

            if (FreeSound(sonarSound))
                sonarSound = null;

            if (FreeSound(explosionSmallSound))
                explosionSmallSound = null;

            if (FreeSound(upgradeSound))
                upgradeSound = null;

            if (FreeSound(levelUpSound))
                levelUpSound = null;

            if (FreeSound(harvestSound))
                harvestSound = null;

            if (FreeSound(carePackageDropSound))
                carePackageDropSound = null;

            if (FreeSound(carePackagePickSound))
                carePackagePickSound = null;

            if (FreeSound(plantTurretSound))
                plantTurretSound = null;

            if (FreeSound(antiAirTurretSound))
                antiAirTurretSound = null;

            if (FreeSound(artilleryTurretSound))
                artilleryTurretSound = null;

            if (FreeSound(cannonTurretSound))
                cannonTurretSound = null;

            if (FreeSound(freezeTurretSound))
                freezeTurretSound = null;

            if (FreeSound(gatlingTurretSound))
                gatlingTurretSound = null;

            if (FreeSound(radarTurretSound))
                radarTurretSound = null;

            if (FreeSound(standardTurretSound))
                standardTurretSound = null;

            if (FreeSound(explosionSound))
                explosionSound = null;

            if (FreeSound(enemyReachedBaseSound))
                enemyReachedBaseSound = null;

            if (FreeSound(hitSound))
                hitSound = null;

            if (FreeSound(cantPlacePurchaseTurretSound))
                cantPlacePurchaseTurretSound = null;

            if (FreeSound(upgradeVoice))
                upgradeVoice = null;

            if (FreeSound(upgradeReadyVoice))
                upgradeReadyVoice = null;

            if (FreeSound(turretSoldVoice))
                turretSoldVoice = null;

            if (FreeSound(packageAirstrikeVoice))
                packageAirstrikeVoice = null;

            if (FreeSound(packageEMPVoice))
                packageEMPVoice = null;

            if (FreeSound(packageExperienceVoice))
                packageExperienceVoice = null;

            if (FreeSound(packageMoneyVoice))
                packageMoneyVoice = null;

            if (FreeSound(packageMortarVoice))
                packageMortarVoice = null;

            if (FreeSound(packageSpyPlaneVoice))
                packageSpyPlaneVoice = null;

            if (FreeSound(carePackageVoice))
                carePackageVoice = null;

            if (FreeSound(energyFullVoice))
                energyFullVoice = null;

            if (FreeSound(cantBuildVoice))
                cantBuildVoice = null;

            if (FreeSound(notEnoughMoneyVoice))
                notEnoughMoneyVoice = null;

            base.Dispose();
        }

        /// <summary>
        /// Disposes a non-null audio and returns true. For null it returns false, and the caller
        /// leaves the field unchanged.
        /// </summary>
        private bool FreeSound(Audio audio)
        {
            if (audio != null)
            {
                audio.Dispose();
                return true;
            }
            else
                return false;
        }
    }
}
