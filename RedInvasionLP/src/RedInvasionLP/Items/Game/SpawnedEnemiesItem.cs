/*
 * Draws HUD indicators toward spawn points where enemies will soon appear and toward available
 * care packages. Each frame DoUpdate clears every rectangle list, adds pending spawns due within
 * 5000 of stage time, waves due within 15000, and available care packages, then uploads the lists.
 * Each indicator is three rectangles at one position: a rotating arrow, a background and the icon
 * for the enemy type or package. usedSpawnpoints keeps one indicator per spawn point per frame
 * with the first caller winning, so pending spawns take priority over wave previews.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quasar;
using Quasar.Global;
using RedInvasionLP.Logic.Stage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Elements;
using Quasar.Textures;
using RedInvasionLP.Logic;
using Quasar.Shaders;
using Quasar.Meshes;

namespace RedInvasionLP.Items.Game
{
    class SpawnedEnemiesItem : RenderItem
    {
        private RedInvasionLP.Logic.Stage.Stage stage;
        RedInvasionLP.Logic.Stage.Stage Stage
        {
            get { return stage; }
        }

        /// <summary>
        /// Indexed by the EnemyBehavior value cast to int, so behaviors must map to 0..7.
        /// </summary>
        private RectangleListMesh[] icons = new RectangleListMesh[8];
        private RectangleListMesh targetIcons;
        private RectangleListMesh bgIcons;

        RectangleListMesh[] carePackageIcons = new RectangleListMesh[(int)CarePackages.Count];

        List<int> usedSpawnpoints = new List<int>();

        private Camera camera;
        public SpawnedEnemiesItem(RedInvasionLP.Logic.Stage.Stage stage, Camera camera)
            : base()
        {
            this.stage = stage;
            this.camera = camera;


            // Capacity 2 × 4 × 4 = 32 rectangles, matching the cap of 32 checked in AddItem.
            targetIcons = new RectangleListMesh(2 * 4 * 4, TextureManager.Textures["HUD/EnemyIndicatorArrow"]);
            addMesh(targetIcons);
            bgIcons = new RectangleListMesh(2 * 4 * 4, TextureManager.Textures["HUD/EnemyIndicatorBG"]);
            addMesh(bgIcons);

            for(int i = 0; i < 8; ++i)
            {
                icons[i] = new RectangleListMesh(2*4*4, TextureManager.Textures["HUD/Icons/" + 
                    Enemy.EnemyBehaviorText((Enemy.EnemyBehavior)i)]);
                this.addMesh(icons[i]);
            }
            
            for (int i = 0; i < (int)CarePackages.Count; ++i)
            {
                carePackageIcons[i] = new RectangleListMesh(2 * 4 * 4, 
                    TextureManager.Textures["HUD/Icons/" +
                    CarePackageDefinition.GetCarePackageText((CarePackages)i)]);
                this.addMesh(carePackageIcons[i]);
            }
        }

        protected override void DoUpdate()
        {
            
            targetIcons.ClearRectangles();
            bgIcons.ClearRectangles();
            for (int i = 0; i < 8; ++i)
                icons[i].ClearRectangles();

            for (int i = 0; i < (int)CarePackages.Count; ++i)
                carePackageIcons[i].ClearRectangles();
            
            usedSpawnpoints.Clear();

            // Only an upper bound on time left is tested, so overdue entries still in the list
            // also show.
            foreach (WaveManager.EnemySpawnInfo info in Stage.WaveManager.PendingSpawns)
            {
                if (info.SpawnTime - Stage.Timer.TotalTime <= 5000)
                {
                    AddItem(info.SpawnPointIndex, info.SpawnData.Behavior);
                }
            }
            
            foreach(WaveDefinition wave in stage.WaveManager.Waves)
            {
                if (wave.Time - stage.Timer.TotalTime <= 15000)
                {
                    foreach (int index in wave.SpawnPoints)
                    {
                        AddItem(index, wave.EnemyType);
                    }
                }
            }

            // Care packages bypass usedSpawnpoints, since their index refers to care package
            // positions, not spawn points.
            for (int i = 0; i < Stage.Map.Definition.CarePackagePositions.Count; ++i)
            {
                CarePackages package;
                if(Stage.Map.IsCarePackageAvailable(i, out package))
                    AddItem(i, package);
            }
            // Upload happens once after all adds; rectangles added later in the frame would not
            // appear.
            targetIcons.UpdateData();
            bgIcons.UpdateData();
            for (int i = 0; i < 8; ++i)
                icons[i].UpdateData();

            for (int i = 0; i < (int)CarePackages.Count; ++i)
                carePackageIcons[i].UpdateData();
            base.DoUpdate();
        }

        private void AddItem(int spawnPointIndex, RedInvasionLP.Logic.Stage.Enemy.EnemyBehavior enemyType)
        {
            // does that spawning point already have an item?
            if (usedSpawnpoints.Contains(spawnPointIndex))
                return;

            // The point is marked used before the cap check, so a point dropped by the cap is also
            // skipped by later calls this frame.
            usedSpawnpoints.Add(spawnPointIndex);

            // Every indicator adds one arrow, so the arrow count acts as a shared limit across
            // enemies and packages.
            if (targetIcons.RectangleCount >= 32)
                return;

            // Map positions are scaled by 10 to world units, as for care packages.
            Vector2 pos = Stage.Map.Definition.SpawnPoints[spawnPointIndex].Position * 10;

            int index = (int)enemyType;
            AddItem(pos, icons[index]);
        }

        private void AddItem(int carePackageIndex, CarePackages packageType)
        {
            if (targetIcons.RectangleCount >= 32)
                return;

            Vector2 pos = Stage.Map.Definition.CarePackagePositions[carePackageIndex] * 10;
            
            int index = (int)packageType;
            AddItem(pos, carePackageIcons[index]);
        }

        private void AddItem(Vector2 pos, RectangleListMesh iconMesh)
        {
            
            // The target is projected at height 4; taking the absolute W keeps points behind the
            // camera from mirroring across the screen centre.
            Vector4 target = camera.ProjectPoint(new Vector3(pos.X, 4.0f, pos.Y));

            target.W = Math.Abs(target.W);

            Vector4 targetBack = (Scene.CurrentInstance.Camera.UnprojectPoint(target));

            RectangleListMesh.RectangleData data = new RectangleListMesh.RectangleData();
            data.Size = new Vector2(160);
            data.Diffuse = new Vector4(1, 1, 1, 1);
            
            data.Position =  new Vector3(targetBack.ToVector2(), 0);
            // dist is 1 at the edge of a box spanning 3/8 of the GUI size from centre, e.g. with
            // width 1280 the edge is 480, so X = 960 gives dist 2.
            float dist = Math.Max(
                Math.Abs(data.Position.X) / (Engine.GUIWidth * 3f/8),
                Math.Abs(data.Position.Y) / (Engine.GUIHeight * 3f/8));
            
            // Off-box points are pulled back onto the box edge; on-box points are lifted up to
            // 128, e.g. dist 0.9 gives (1 - 0.9) × 5 = 0.5, so 64, and dist 0.8 or less gives the
            // full 128.
            if (dist > 1)
                data.Position = data.Position / dist;
            else
                data.Position += new Vector3(0, 128 * GameMath.Clamp(0, 1, (1 - dist) * 5), 0);

            Vector2 orthogonal = Vector2.Normalize(data.Position.ToVector2());

            // On-box the arrow angle is -π/2; between dist 1 and 1.1 it blends to the outward
            // direction from screen centre toward the target.
            data.Rotation = GameMath.AngleInterpolate(-GameMath.PiOver2, GameMath.VectorAngle(orthogonal), 
                GameMath.Clamp(0, 1, (dist - 1) * 10));

            targetIcons.AddRectangle(ref data);


            // Background and icon reuse the arrow's position but stay unrotated and smaller.
            data.Size = new Vector2(80);
            data.Rotation = 0;

            bgIcons.AddRectangle(ref data);
            data.Size = new Vector2(64);
            iconMesh.AddRectangle(ref data);
        }


    }
}
