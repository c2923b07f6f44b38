using Microsoft.Xna.Framework;

namespace Quasar
{
    /// <summary>
    /// The placement of an element in its parent.
    /// </summary>
    public class Transform
    {
        private Quaternion rotation = Quaternion.Identity;

        public Quaternion Rotation { get { return rotation; } set { rotation = value; } }

        /// <summary>
        /// The element's own X axis in its parent.
        /// </summary>
        public Vector3 XVector { get { return Vector3.Transform(Vector3.UnitX, rotation); } }

        /// <summary>
        /// The element's own Y axis in its parent.
        /// </summary>
        public Vector3 YVector { get { return Vector3.Transform(Vector3.UnitY, rotation); } }
    }
}
