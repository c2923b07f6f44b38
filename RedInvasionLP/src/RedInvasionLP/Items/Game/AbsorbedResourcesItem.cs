/*
 * Draws one green particle for each transfer of resources from an enemy to a turret, sliding it in
 * a straight line over a fixed time. The stage's receive event adds a flow stamped with the stage
 * timer's time. Each update rebuilds the whole mesh: it drops finished flows and places the others
 * by interpolation. Dispose must run to unhook the stage event.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Textures;
using RedInvasionLP.Logic.Stage;

namespace RedInvasionLP.Items.Game
{
    /// <summary>
    /// The resources of a dead enemy flowing to the solar plant that absorbs them.
    /// </summary>
    class AbsorbedResourcesItem : RenderItem
    {
        const float FlowTime = 0.8f;
        const float FlowHeight = 3;

        struct Flow
        {
            public Vector2 From;
            public Vector2 To;
            public float StartTime;
        }

        Stage stage;
        RectangleListMesh mesh;
        List<Flow> flows = new List<Flow>();

        public AbsorbedResourcesItem(Stage stage)
        {
            this.stage = stage;
            mesh = new RectangleListMesh(64, TextureManager.Textures["Particles/Resource"]);
            // Particle positions are set in X and Z, with FlowHeight as Y, matching the map's X,Y
            // plane.
            mesh.UseXZCoords = true;
            addMesh(mesh);
            stage.OnTurretReceiveResources += stage_OnTurretReceiveResources;
        }

        void stage_OnTurretReceiveResources(Turret turret, Enemy enemy)
        {
            Flow flow = new Flow();
            flow.From = enemy.Position;
            flow.To = turret.Position;
            flow.StartTime = stage.Timer.TotalTimeSeconds;
            flows.Add(flow);
        }

        protected override void DoUpdate()
        {
            mesh.ClearRectangles();
            RectangleListMesh.RectangleData rd = new RectangleListMesh.RectangleData();
            rd.Size = new Vector2(2);
            rd.Diffuse = new Vector4(0.4f, 1f, 0.3f, 1f);
            for (int i = 0; i < flows.Count; i++)
            {
                // With FlowTime 0.8, a flow that started 0.4 s ago has progress 0.5 and is drawn
                // halfway between the enemy and the turret.
                float progress = (stage.Timer.TotalTimeSeconds - flows[i].StartTime) / FlowTime;
                if (progress >= 1)
                {
                    // Decrementing i keeps the flow that shifts into slot i from being skipped.
                    flows.RemoveAt(i--);
                    continue;
                }
                Vector2 position = Vector2.Lerp(flows[i].From, flows[i].To, progress);
                rd.Position = new Vector3(position.X, FlowHeight, position.Y);
                // The rectangle data is reused for every flow, and only its position changes.
                mesh.AddRectangle(ref rd);
            }
            mesh.UpdateData();
            base.DoUpdate();
        }

        public override void Dispose()
        {
            stage.OnTurretReceiveResources -= stage_OnTurretReceiveResources;
            base.Dispose();
        }
    }
}
