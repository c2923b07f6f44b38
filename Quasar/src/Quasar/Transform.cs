using Microsoft.Xna.Framework;

namespace Quasar
{
    /// <summary>
    /// The placement of an element in its parent: translation, rotation and scale, or a matrix set directly.
    /// </summary>
    public class Transform
    {
        #region Fields

        private Vector3 translation;
        private Quaternion rotation = Quaternion.Identity;
        private Vector3 scale = Vector3.One;
        /// <summary>
        /// When set, this matrix overrides translation, rotation and scale; setting any of those
        /// drops it.
        /// </summary>
        private Matrix? matrix;
        private Transform parent;

        #endregion

        #region Properties

        /// <summary>
        /// Setting a part discards a matrix that was set directly, so the matrix is rebuilt from
        /// the parts.
        /// </summary>
        public Vector3 Translation { get { return translation; } set { translation = value; matrix = null; } }

        public Quaternion Rotation { get { return rotation; } set { rotation = value; matrix = null; } }

        public Vector3 Scale { get { return scale; } set { scale = value; matrix = null; } }

        /// <summary>
        /// The local matrix; setting it replaces translation, rotation and scale.
        /// </summary>
        public Matrix Matrix
        {
            get
            {
                if (matrix.HasValue)
                    return matrix.Value;
                // The order is scale, then rotation, then translation. With row vectors, the left
                // factor applies first.
                return Matrix.CreateScale(scale) * Matrix.CreateFromQuaternion(rotation) * Matrix.CreateTranslation(translation);
            }
            set
            {
                matrix = value;
                Vector3 s, t;
                Quaternion r;
                // A matrix that can't be decomposed, such as one with shear, leaves the old parts
                // in place. It is still used until one of the parts is set.
                if (value.Decompose(out s, out r, out t))
                {
                    scale = s;
                    rotation = r;
                    translation = t;
                }
            }
        }

        /// <summary>
        /// The transform of the parent element, or null.
        /// </summary>
        public Transform Parent { get { return parent; } set { parent = value; } }

        /// <summary>
        /// The parent's world is applied after this transform's own matrix. It is recomputed up the
        /// chain of parents on every call.
        /// </summary>
        public Matrix WorldMatrix { get { return parent == null ? Matrix : Matrix * parent.WorldMatrix; } }

        public Vector3 WorldTranslation { get { return WorldMatrix.Translation; } }

        /// <summary>
        /// The element's own X axis in its parent.
        /// </summary>
        public Vector3 XVector { get { return Vector3.Normalize(Matrix.Right); } }

        /// <summary>
        /// The element's own Y axis in its parent.
        /// </summary>
        public Vector3 YVector { get { return Vector3.Normalize(Matrix.Up); } }

        /// <summary>
        /// The element's own Z axis in its parent.
        /// </summary>
        public Vector3 ZVector { get { return Vector3.Normalize(Matrix.Backward); } }

        #endregion
    }
}
