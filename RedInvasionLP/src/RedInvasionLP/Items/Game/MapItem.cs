/*
 * Builds a stage's map scene as one render node: a tiled ground mesh, plus child items for bases
 * with smoke, helipads, random decorations, border pieces, a sonar overlay and two shadow frames.
 * The constructor walks every map cell once in row-major order and places each cell (x, y) at
 * world (x*10, 0, y*10). Ground and water cells get a tile index from their four neighbours; the
 * index array is filled during the walk and handed to the tile mesh afterwards. Each update pushes
 * stage time into float slot 0 of three materials and fades the sonar in or out with the spy
 * plane.
 */
using System;
using System.Linq;
using Quasar.Shaders;
using Microsoft.Xna.Framework;
using RedInvasionLP.Logic.Stage;
using Quasar.Meshes;
using Quasar.Textures;
using Quasar;
using Microsoft.Xna.Framework.Graphics;
using Quasar.GameUtils.Logic.Mode;
using RedInvasionLP.Logic.Mode.Campaign;
using Quasar.Global;
using Quasar.Particles;

namespace RedInvasionLP.Items.Game
{
    class MapItem : RenderItem
    {
        Stage stage;
        Sized2DRectangleMesh sonarMesh;
        TileMesh tileMesh;
        ParticleSystem baseSmokeParticles;
        Quasar.Mesh enemyBaseMesh;

        protected override void DoUpdate()
        {
            // Slot 0 exists only because the constructor calls AddFloatParameter(0) on each of
            // these three materials; setting it before that would have no slot to write.
            tileMesh.FirstMaterial.SetFloatParameter(0, stage.Timer.TotalTimeSeconds);
            enemyBaseMesh.FirstMaterial.SetFloatParameter(0, stage.Timer.TotalTimeSeconds);
            sonarMesh.FirstMaterial.SetFloatParameter(0, stage.Timer.TotalTimeSeconds);
            // Eases alpha toward 0.3 while the spy plane is active and toward 0 otherwise, with
            // factor 0.1 per update, so the sonar fades instead of popping.
            sonarMesh.Alpha = GameMath.Interpolate(sonarMesh.Alpha, (stage.IsSpyPlaneActive) ? 0.3f : 0, 0.1f);          
            base.DoUpdate();
        }

        public MapItem(Stage stage)
        {
            this.stage = stage;

            //Smoke particles
            baseSmokeParticles = ParticleSystem.Load("BaseSmoke");
            // Shares the stage timer so smoke advances with stage time rather than a separate
            // clock.
            baseSmokeParticles.Timer = stage.Timer;
            var emitterBaseSmoke = baseSmokeParticles.Emitters["Emitter"];
            // This emitter serves only as a template: each base gets enabled clones of it, and the
            // template itself stays off.
            emitterBaseSmoke.Enabled = false;
            addChild(baseSmokeParticles);
            
            //Getting the next tileSet
            CampaignPersistentGameData persistentData = (GameManager.PersistentData as CampaignPersistentGameData);
            int worldIndex = 0;
            // Falls back to world 0 when there is no campaign data or the world index is 4 or
            // more; e.g. index 2 gives "TileSet3" and also selects the TileDistort shader below.
            if (persistentData != null && persistentData.CurrentWorld.Index < 4)
                worldIndex = persistentData.CurrentWorld.Index;
            
            string tileSetName = "TileSet" + (worldIndex + 1);

            //Creating tiled mesh;
            tileMesh = new TileMesh(stage.Map.Size, new Vector2(10), new Int2(4, 8), TextureManager.Textures[tileSetName]);
            tileMesh.FirstMaterial.Textures.Add(TextureManager.Textures["CloudsTex"]);
            // The mask is always TileSet1Mask whatever the world, while the water texture follows
            // the tileset name, e.g. "TileSet3Water".
            tileMesh.FirstMaterial.Textures.Add(TextureManager.Textures["TileSet1Mask"]);
            tileMesh.FirstMaterial.Textures.Add(TextureManager.Textures["WaterNormal"]);
            tileMesh.FirstMaterial.Textures.Add(TextureManager.Textures["WaterTex"]);
            tileMesh.FirstMaterial.Textures.Add(TextureManager.Textures[tileSetName +"Water"]);
            tileMesh.Shader = ShaderManager.Shaders["RITile"];
            if (worldIndex == 2)
                tileMesh.Shader = ShaderManager.Shaders["TileDistort"];
            tileMesh.FirstMaterial.AddFloatParameter(0);
            tileMesh.UseXZCoords = true;
            // Cells that no case below assigns, such as care packages and any other contents, keep
            // index 0.
            var indices = new int[stage.Map.Size.X * stage.Map.Size.Y];

            //Border mesh
            enemyBaseMesh = MeshManager.Meshes["EnemyBase"];
            enemyBaseMesh.Texture = TextureManager.LoadTexture("Models/EnemyBaseTex");
            enemyBaseMesh.FirstMaterial.Textures.Add(TextureManager.LoadTexture("Models/ForceFieldTex"));
            enemyBaseMesh.Shader = ShaderManager.Shaders["EnemyBase"];
            enemyBaseMesh.Diffuse = Vector3.One;
            enemyBaseMesh.Ambient = enemyBaseMesh.Diffuse * 0.3f;
            enemyBaseMesh.FirstMaterial.AlphaTest = 0.2f;
            enemyBaseMesh.FirstMaterial.AddFloatParameter(0);

            //Getting decorations and base/walkable tiles
            for (int i = 0; i < stage.Map.Size.X * stage.Map.Size.Y; i++)
            {
                // Row-major split of the flat index; on a map 5 wide, i = 13 gives x = 3 and y =
                // 2.
                var curX = i % stage.Map.Size.X;
                var curY = i / stage.Map.Size.X;
                indices[i] = 0;

                switch (stage.Map.Definition.Contents[curX, curY])
                {
                    case MapDefinition.TileContents.Base:
                        var baseItem = new RenderItem(MeshManager.Meshes["Base"]);
                        baseItem.Mesh.Texture = TextureManager.LoadTexture("Models/BaseTex");
                        baseItem.Mesh.Shader = ShaderManager.Shaders["Turret"];
                        baseItem.Transform.Translation = new Vector3(curX * 10, 0, curY * 10);
                        // Truncating NextFloat(0, 5) gives a whole number 0 to 4, so the base
                        // turns by quarter turns; 4 is a full turn and looks the same as 0.
                        baseItem.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, (int)GameMath.Random.NextFloat(0, 5)* MathHelper.PiOver2);
                        baseItem.Diffuse = Vector3.One;
                        baseItem.Ambient = Vector3.One;
                        baseItem.Mesh.FirstMaterial.Specular = Vector3.One;
                        baseItem.Mesh.FirstMaterial.Shininess = 20f;
                        addChild(baseItem);

                        // Each base gets two clones of the template emitter. They are registered
                        // with the shared particle system so they are simulated, and parented to
                        // the base so their local offsets follow its position and rotation.
                        var p1 = new EmitterElement(emitterBaseSmoke.Clone());
                        baseSmokeParticles.AddParticleEmitter(p1.Emitter);
                        p1.Emitter.Enabled = true;
                        baseItem.addChild(p1);
                        p1.Transform.Translation = new Vector3(1.2f, 9f, 2.14f);

                        var p2 = new EmitterElement(emitterBaseSmoke.Clone());
                        baseSmokeParticles.AddParticleEmitter(p2.Emitter);
                        p2.Emitter.Enabled = true;
                        baseItem.addChild(p2);
                        p2.Transform.Translation = new Vector3(-0.68f, 9f, 2.14f);

                        // Bases use the road tile because GetRoadTile counts Base cells as
                        // connected neighbours.
                        indices[i] = GetRoadTile(curX, curY);
                        break;
                    case MapDefinition.TileContents.CarePackage:
                        var helipad = new RenderItem(MeshManager.Meshes["Helipad"]);
                        helipad.Mesh.Texture = TextureManager.LoadTexture("Models/HelipadTex");
                        helipad.Mesh.Shader = ShaderManager.Shaders["Turret"];
                        helipad.Transform.Translation = new Vector3(curX * 10, 0, curY * 10);
                        helipad.Diffuse = Vector3.One;
                        helipad.Ambient = Vector3.One;
                        helipad.Mesh.FirstMaterial.Specular = Vector3.Zero;
                        helipad.Mesh.FirstMaterial.Shininess = 0f;
                        addChild(helipad);
                        break;
                    case MapDefinition.TileContents.Water:
                        indices[i] = GetWaterTile(curX, curY);
                        break;
                    case MapDefinition.TileContents.Decoration:
                        indices[i] = GetDecorationTile(curX, curY);
                        break;
                    case MapDefinition.TileContents.Walkable:
                        indices[i] = GetRoadTile(curX, curY);

                        // Only walkable cells on the outermost ring get a border piece.
                        if (IsBorder(curX, curY))
                        {
                            var borderMesh = new RenderItem(enemyBaseMesh);
                            borderMesh.Transform.Translation = new Vector3(curX * 10, 0, curY * 10);
                            borderMesh.Mesh.Ambient = Vector3.One;
                            borderMesh.Mesh.Diffuse = Vector3.One;
                            borderMesh.Mesh.FirstMaterial.Specular = Vector3.One;
                            borderMesh.Mesh.FirstMaterial.Shininess = 20;

                            // Edge rule order matters at corners: the x tests win, so (0, 0) turns
                            // +90°. A cell on the last row that is not on a side edge turns 180°,
                            // and a cell on the first row keeps no rotation.
                            if (curX < 1)
                                borderMesh.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2);
                            else if (curX >= stage.Map.Size.X - 1)
                                borderMesh.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, -MathHelper.PiOver2);
                            else if (curY >= stage.Map.Size.Y - 1)
                                borderMesh.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, -(float)Math.PI);
                            
                            addChild(borderMesh);
                        }

                        break;
                }
            }

            // Assigned only after the loop so the mesh receives the complete array.
            tileMesh.TileIndices = indices;
            //Creating map object
            RenderItem mapItem = new RenderItem(tileMesh);
            // X of -5 puts the tile edges half a cell before the cell centres used by other items;
            // z is 10*rows - 5, e.g. 195 for a 20-row map.
            mapItem.Transform.Translation = new Vector3(-5, 0, 10 * stage.Map.Size.Y - 5);
            addChild(mapItem);
            
            //Creating sonar mesh.
            sonarMesh = new Sized2DRectangleMesh(new Vector2(stage.Map.Definition.Size.X * 10, stage.Map.Definition.Size.Y * 10), 
                TextureManager.Textures["Sonar"]);
            sonarMesh.UseXZCoords = true;
            sonarMesh.FirstMaterial.SetForcedAlpha(true);            
            sonarMesh.Shader = ShaderManager.Shaders["Sonar"];
            sonarMesh.Diffuse = new Vector3(0, 1, 0);            
            // Centres the rectangle on the cell grid: for a map 20 wide, the width is 200 and the
            // offset is 95, so it spans -5 to 195 like the tiles.
            sonarMesh.Offset = new Vector2(sonarMesh.Size.X * 0.5f - 5, sonarMesh.Size.Y * 0.5f - 5);
            sonarMesh.ZValue = 0.05f;
            sonarMesh.FirstMaterial.AddFloatParameter(0f);
            sonarMesh.Alpha = 0f;
            addMesh(sonarMesh);

            //Creating map outer shadow
            float[] borderSizes = new float[] { 30 * 4, 30 * 4, 30 * 4, 30 * 4 };
            float[] shadowBorderSizes = new float[] { 30, 30, 30, 30 };
            var shadow0 = new BorderedRectangle(TextureManager.Textures["SquaredShadow"],
                new Vector2(stage.Map.Definition.Size.X * 10 + shadowBorderSizes[0], stage.Map.Definition.Size.Y * 10 + shadowBorderSizes[0]),
                Vector2.Zero, shadowBorderSizes, borderSizes);
            shadow0.Alpha = 0.50f;
            shadow0.FirstMaterial.SetForcedAlpha(false);
            shadow0.UseXZCoords = true;
            shadow0.Shader = ShaderManager.Shaders["Simple"];            
            // Size*10 is always even, so the halving is exact even if the value is an integer.
            shadow0.Offset = new Vector2(stage.Map.Definition.Size.X * 10 / 2 - 5, stage.Map.Definition.Size.Y * 10 / 2 - 5);
            shadow0.ZValue = -1;
            addMesh(shadow0);

            //Creating map inner shadows
            float[] innerBorderSizes = new float[] { 20, 20, 20, 20 };
            var shadow1 = new BorderedRectangle(TextureManager.Textures["SquaredShadowInverted"],
                new Vector2(stage.Map.Definition.Size.X * 10, stage.Map.Definition.Size.Y * 10),
                Vector2.Zero, innerBorderSizes, borderSizes);
            shadow1.Alpha = 0.4f;
            shadow1.FirstMaterial.SetForcedAlpha(false);
            shadow1.UseXZCoords = true;
            shadow1.Shader = ShaderManager.Shaders["InnerShadow"];
            // Unlike the outer shadow, this one is placed through a child item's transform rather
            // than a mesh offset.
            RenderItem shadow1i = new RenderItem(shadow1);
            shadow1i.Transform.Translation = new Vector3(stage.Map.Definition.Size.X * 10 / 2 - 5, 0, stage.Map.Definition.Size.Y * 10 / 2 - 5);
            addChild(shadow1i);
        }

        /// <summary>
        /// Adds a random decoration item on the cell and returns a ground tile index from 1 to 3
        /// (floor of NextFloat(1, 4)). Brick walls and trees force index 2, while rocks and barrels
        /// keep the random one.
        /// </summary>
        private int GetDecorationTile(int x, int y)
        {
            int type = (int)Math.Floor(GameMath.Random.NextFloat(1, 4));
            int decorationType = (int)Math.Floor(GameMath.Random.NextFloat(0, 4));

            RenderItem decorationItem = new RenderItem();
            Quasar.Mesh mesh;

            switch (decorationType)
            {
                case 0:
                    mesh = MeshManager.Meshes["Decorations/Rock"];
                    mesh.Texture = TextureManager.LoadTexture("Models/Decorations/RockTex");
                    decorationItem.addMesh(mesh);
                    decorationItem.Mesh.Diffuse = Vector3.One;
                    decorationItem.Mesh.Ambient = decorationItem.Mesh.Diffuse;
                    // Rocks alone get a free rotation on all three axes; the other decorations
                    // only turn in quarter turns about the vertical axis.
                    decorationItem.Transform.Rotation = Quaternion.CreateFromYawPitchRoll(MathHelper.TwoPi * GameMath.Random.NextFloat(), MathHelper.TwoPi * GameMath.Random.NextFloat(), MathHelper.TwoPi * GameMath.Random.NextFloat());
                    break;
                case 1:
                    mesh = MeshManager.Meshes["Decorations/BrickWall"];
                    mesh.Texture = TextureManager.LoadTexture("Models/Decorations/BrickWallTex");
                    decorationItem.addMesh(mesh);
                    decorationItem.Mesh.Diffuse = Vector3.One;
                    decorationItem.Mesh.Ambient = decorationItem.Mesh.Diffuse;
                    decorationItem.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2 * (int)Math.Floor(GameMath.Random.NextFloat(0, 4)));
                    type = 2;
                    break;
                case 2:
                    mesh = MeshManager.Meshes["Decorations/Barrel"];
                    mesh.Texture = TextureManager.LoadTexture("Models/Decorations/BarrelTex");
                    decorationItem.addMesh(mesh);
                    decorationItem.Mesh.Diffuse = Vector3.One;
                    decorationItem.Mesh.Ambient = decorationItem.Mesh.Diffuse;
                    decorationItem.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2 * (int)Math.Floor(GameMath.Random.NextFloat(0, 4)));
                    break;
                case 3:
                    mesh = MeshManager.Meshes["Decorations/Trees"];
                    mesh.Texture = TextureManager.LoadTexture("Models/Decorations/TreeTex");
                    decorationItem.addMesh(mesh);
                    decorationItem.Mesh.FirstMaterial.AlphaTest = 0.3f;
                    decorationItem.Mesh.Ambient = decorationItem.Mesh.Diffuse = Vector3.One;
                    decorationItem.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2 * (int)Math.Floor(GameMath.Random.NextFloat(0, 4)));
                    type = 2;
                    break;
            }

            decorationItem.Mesh.Shader = ShaderManager.Shaders["Base"];
            // The 0.2 lift sets decorations slightly above ground height.
            decorationItem.Transform.Translation = new Vector3(x * 10, 0.2f, y * 10);
            addChild(decorationItem);

            return type;
        }

        /// <summary>
        /// True for any cell in the first or last column or row.
        /// </summary>
        private bool IsBorder (int x, int y)
        {
            if (x < 1 || x >= stage.Map.Size.X - 1)
                return true;
            if (y < 1 || y >= stage.Map.Size.Y - 1)
                return true;

            return false;
        }

        /// <summary>
        /// Chooses the water tile from which of the four neighbours are also water. Up means y + 1,
        /// and a neighbour off the map counts as water through CheckTileType. Neighbour patterns
        /// without a case, such as isolated water or water open on opposite sides, return 0.
        /// </summary>
        private int GetWaterTile(int x, int y)
        {
            bool left = CheckTileType(x - 1, y, MapDefinition.TileContents.Water);
            bool right = CheckTileType(x + 1, y, MapDefinition.TileContents.Water);
            bool down = CheckTileType(x, y - 1, MapDefinition.TileContents.Water);
            bool up = CheckTileType(x, y + 1, MapDefinition.TileContents.Water);

            if (left && right && up && down)
            {
                // When all four sides are water, the first non-water diagonal, checked in the
                // order up-left, up-right, down-right, down-left, picks a corner tile; with none,
                // the result is 25.
                if(!CheckTileType(x - 1, y + 1, MapDefinition.TileContents.Water))
                    return 7;
                if (!CheckTileType(x + 1, y + 1, MapDefinition.TileContents.Water))
                        return 31;
                if (!CheckTileType(x + 1, y - 1, MapDefinition.TileContents.Water))
                        return 27;
                if (!CheckTileType(x - 1, y - 1, MapDefinition.TileContents.Water))
                        return 23;
                    return 25;
            }

            if(!left && right && up && !down)
                return 20;

            if(left && right && up && !down)
                return 21;

            if(left && !right && up && !down)
                return 22;

            if(!left && right && up && down)
                return 24;

            if(left && !right && up && down)
                return 26;

            if (!left && right && !up && down)
                return 28;

            if (left && right && !up && down)
                return 29;

            if (left && !right && !up && down)
                return 30;

            return 0;
        }

        /// <summary>
        /// Chooses the road tile from which neighbours are walkable or base cells; off-map
        /// neighbours count as connected. For example, a cell with only left and right connected
        /// returns 5, and a cell with no connection returns 0.
        /// </summary>
        private int GetRoadTile(int x, int y)
        {
            bool left = CheckTileType(x - 1, y, MapDefinition.TileContents.Walkable) || CheckTileType(x - 1, y, MapDefinition.TileContents.Base);
            bool right = CheckTileType(x + 1, y, MapDefinition.TileContents.Walkable) || CheckTileType(x + 1, y, MapDefinition.TileContents.Base);
            bool down = CheckTileType(x, y - 1, MapDefinition.TileContents.Walkable) || CheckTileType(x, y - 1, MapDefinition.TileContents.Base);
            bool up = CheckTileType(x, y + 1, MapDefinition.TileContents.Walkable) || CheckTileType(x, y + 1, MapDefinition.TileContents.Base);

            if (left && right && up && down) // 6
                return 6;

            if(!left && !right && up && down) // 4
                return 4;

            if(left && right && !up && !down) // 5
                return 5;

            if(left && !right && !up && down) // 8
                return 8;

            if (!left && right && !up && down) // 9
                return 9;

            if(!left && right && up && !down) // 10
                return 10;

            if (left && !right && up && !down) // 11
                return 11;

            if (left && right && !up && down) // 12
                return 12;

            if (!left && right && up && down) // 13
                return 13;

            if (left && right && up && !down) // 14
                return 14;

            if (left && !right && up && down) // 15
                return 15;

            if (!left && !right && up && !down) // 16
                return 16;

            if (left && !right && !up && !down) // 17
                return 17;

            if (!left && !right && !up && down) // 18
                return 18;

            if (!left && right && !up && !down) // 19
                return 19;

            return 0;
        }

        /// <summary>
        /// Any position off the map matches every type, so tiles on the edge treat the outside as
        /// connected.
        /// </summary>
        private bool CheckTileType(int xPos, int yPos, MapDefinition.TileContents type)
        {
            if (xPos < 0 || yPos < 0 || xPos >= stage.Map.Size.X || yPos >= stage.Map.Size.Y)
                return true;

            if (stage.Map.Definition.Contents[xPos, yPos] == type)
                return true;

            return false;
        }
    }
}
