using Microsoft.Xna.Framework;

namespace Quasar.Elements
{
    /// <summary>
    /// The eye of a scene: a view (the camera transform) and a projection.
    /// Its own transform follows the view, so that it tells where the camera is and where it looks.
    /// </summary>
    public class Camera : Element
    {
        protected Matrix projection = Matrix.Identity;
        protected Transform cameraTransform = new Transform();

        public Matrix View { get { return cameraTransform.Matrix; } }

        /// <summary>
        /// The same matrix as View.
        /// </summary>
        public Matrix CameraTransform { get { return cameraTransform.Matrix; } }

        public Matrix Projection { get { return projection; } }

        protected override void DoUpdate()
        {
            // The element's transform is the inverse of the view, that is the camera's placement
            // in the world, so children follow the camera.
            transform.Matrix = Matrix.Invert(View);
            base.DoUpdate();
        }

        /// <summary>
        /// The point in the camera's clip space.
        /// </summary>
        public Vector4 ProjectPoint(Vector3 position)
        {
            // Clip space, not divided by W.
            return Vector4.Transform(new Vector4(position, 1), View * Projection);
        }

        /// <summary>
        /// The point of the camera's space (on the plane through its origin) that a point of clip space shows.
        /// </summary>
        public Vector4 UnprojectPoint(Vector4 clip)
        {
            Matrix viewProjection = View * Projection;
            // The world origin's screen depth sets the depth of the unprojected point.
            Vector4 origin = Vector4.Transform(new Vector4(0, 0, 0, 1), viewProjection);
            // Dividing by W gives normalised device coordinates; the result is divided by its own
            // W to come back to a point with W 1.
            Vector4 back = Vector4.Transform(new Vector4(clip.X / clip.W, clip.Y / clip.W, origin.Z / origin.W, 1), Matrix.Invert(viewProjection));
            return back / back.W;
        }

        /// <summary>
        /// Finds where a point seen by one camera appears to another: a point of the 3D scene on the GUI, say.
        /// Returns false when the point is behind the first camera.
        /// </summary>
        public static bool TransformProjections(Camera from, Camera to, Vector3 position, out Vector3 projected)
        {
            Vector4 clip = from.ProjectPoint(position);
            // A W of zero or less puts the point behind the camera or in its eye plane, where the
            // divide would flip or fail.
            if (clip.W <= 0)
            {
                projected = Vector3.Zero;
                return false;
            }

            Vector4 back = to.UnprojectPoint(clip);
            projected = new Vector3(back.X, back.Y, back.Z);
            return true;
        }
    }
}
