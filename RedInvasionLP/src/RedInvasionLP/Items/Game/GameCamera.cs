using System.Linq;
using Microsoft.Xna.Framework;
using RedInvasionLP.Logic.Stage;
using Quasar.Elements;
using Quasar.Global;

namespace RedInvasionLP.Items.Game
{
    /// <summary>
    /// Defines the game camera used in game levels
    /// </summary>
    class GameCamera : Camera
    {
        /// <summary>
        /// Modes of camera movement and projection
        /// </summary>
        public enum CameraModes
        {
            Perspective, //Normal 3D perspective camera
            Ortho //Follow the player's cursor from above with ortho camera
        };

        /// <summary>
        /// The stage this camera looks at
        /// </summary>
        Stage stage;

        /// <summary>
        /// Defines how camera acts. This could be done in a per-world-basis.
        /// </summary>
        CameraModes cameraMode;

#region Ortho
        /// <summary>
        /// Current ortho zoom
        /// </summary>
        float orthoZoom = 0.11f;
#endregion

        //The last camera method and target regarding target following
        private Vector3 targetPosition;
        private Vector3 cameraPosition;

        public GameCamera(Stage stage, CameraModes cameraMode)
        {
            this.cameraMode = cameraMode;

            this.stage = stage;
            // Ortho width is GUI width × 0.11, e.g. 1280 → 140.8 world units; DoUpdate rebuilds it
            // each frame scaled by CursorSpeed.
            if (cameraMode == CameraModes.Perspective)
                projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.Pi / 4, Engine.AspectRatio, 0.1f, 10000);
            else
                projection = Matrix.CreateOrthographic(Engine.GUIWidth * orthoZoom, Engine.GUIHeight * orthoZoom, 0.1f, 1000);

            // The player gets this item's transform, not cameraTransform, which DoUpdate
            // overwrites with the look-at matrix.
            stage.Player.SetCameraTransform(transform);
        }

        /// <summary>
        /// Returns the pan at which a sound at a specific position will sound considering
        /// the sound's position and the camera position.
        /// </summary>
        /// <param name="soundPosition"></param>
        /// <returns></returns>
        public float RelativeSoundPan(Vector3 soundPosition, float innerRadius, float outerRadius)
        {
            // Measured from the smoothed look-at point, not the camera eye, and only along X.
            Vector3 relativePosition = soundPosition - targetPosition;

            float relativeValue = relativePosition.X;
            bool negative = relativeValue < 0;

            if (relativeValue < 0) relativeValue *= -1;

            // Inside innerRadius a sound is centred; beyond it the pan ramps to ±1 at outerRadius.
            // Expects outerRadius > innerRadius. With inner 10, outer 30 and X offset -20, the pan
            // is -0.5.
            if (relativeValue < innerRadius) return 0f;

            //Get a number [0, 1]
            float value = (negative ? -1 : 1) * GameMath.Clamp(0, 1, (relativeValue - innerRadius) / (outerRadius - innerRadius));

            return value;
        }

        /// <summary>
        /// Returns the relative volume of a sound considering the relative distance
        /// between the sound and the camera. ignoreVertical defines whether a sound
        /// should do attenuation when higher or lower.
        /// </summary>
        /// <param name="soundPosition"></param>
        /// <returns></returns>
        public float RelativeSoundVolume(Vector3 soundPosition, bool ignoreVertical, float innerRadius, float outerRadius)
        {
            // ignoreVertical zeroes the Z difference, so only the X distance counts.
            Vector2 relativePosition = new Vector2(soundPosition.X - targetPosition.X, ignoreVertical ? 0 : soundPosition.Z - targetPosition.Z);

            float relativeValue = relativePosition.Length();

            // Full volume inside innerRadius, silent at outerRadius and beyond. With inner 10,
            // outer 30 and distance 25, the volume is 0.25.
            if (relativeValue < innerRadius) return 1;

            //Get a number [0, 1]
            float value = GameMath.Clamp(0, 1, (relativeValue - innerRadius) / (outerRadius - innerRadius));

            return 1 - value;
        }

        protected override void DoUpdate()
        {
            //Get cursor point and move it considering both projections :)
            Vector2 cursorPoint = stage.Player.CursorPoint;

            // Map size in cells times the 10-unit cell size.
            Vector2 boundaries = stage.Map.Definition.Size * 10;

            Vector2 deltas = new Vector2(20 * stage.Player.CursorSpeed, 20 * stage.Player.CursorSpeed);
            // Keeps the cursor 20·CursorSpeed from every map edge, so the view never centres past
            // the border.
            cursorPoint = GameMath.Clamp(deltas, boundaries - deltas, cursorPoint);

            if (cameraMode != CameraModes.Ortho)
            {
                // The eye offset scales with CursorSpeed, so CursorSpeed acts as zoom here; in
                // ortho the projection size scales instead.
                Vector3 finalPosition = new Vector3(cursorPoint.X, 0, cursorPoint.Y) + new Vector3(-40, 60, 40) * stage.Player.CursorSpeed;

                // A zero vector means "not yet set": the first frame snaps into place instead of
                // sliding from the origin, then each frame moves 5% of the remaining gap.
                if (GameMath.ZeroLength(cameraPosition))
                    cameraPosition = finalPosition;
                else
                    cameraPosition = Vector3.Lerp(cameraPosition, finalPosition, 0.05f);

                if (GameMath.ZeroLength(targetPosition))
                    targetPosition = new Vector3(cursorPoint.X, 0, cursorPoint.Y);
                else
                    targetPosition = Vector3.Lerp(targetPosition, new Vector3(cursorPoint.X, 0, cursorPoint.Y), 0.05f);
            }
            else
            {
                Vector3 finalPosition = new Vector3(cursorPoint.X, 0, cursorPoint.Y) + new Vector3(-40, 50, 40);
                if (GameMath.ZeroLength(cameraPosition))
                    cameraPosition = finalPosition;
                else
                    cameraPosition = Vector3.Lerp(cameraPosition, finalPosition, 0.05f);

                projection = Matrix.CreateOrthographic(Engine.GUIWidth * orthoZoom * stage.Player.CursorSpeed, Engine.GUIHeight * orthoZoom * stage.Player.CursorSpeed, 0.1f, 1000);

                if (GameMath.ZeroLength(targetPosition))
                    targetPosition = new Vector3(cursorPoint.X, 0, cursorPoint.Y);
                else
                    targetPosition = Vector3.Lerp(targetPosition, new Vector3(cursorPoint.X, 0, cursorPoint.Y), 0.05f);
            }

            //Just need a few lines for the camera
            cameraTransform.Matrix = Matrix.CreateLookAt(cameraPosition, targetPosition, Vector3.Up);

            base.DoUpdate();
        }
    }
}
