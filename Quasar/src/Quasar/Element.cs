using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Quasar
{
    /// <summary>
    /// A node of a scene: a transform, children, and whether it is updated and drawn.
    /// </summary>
    public class Element : IDisposable
    {
        #region Fields

        protected Transform transform = new Transform();
        private Element parent;
        private List<Element> children = new List<Element>();
        private bool visible = true;
        private bool enabled = true;

        #endregion

        #region Properties

        public Transform Transform { get { return transform; } }

        public Element Parent { get { return parent; } }

        public List<Element> Children { get { return children; } }

        /// <summary>
        /// Whether the element and its children are drawn.
        /// </summary>
        public virtual bool Visible { get { return visible; } set { visible = value; } }

        /// <summary>
        /// Whether the element and its children are updated.
        /// </summary>
        public bool Enabled { get { return enabled; } set { enabled = value; } }

        #endregion

        #region Children

        public void addChild(Element child)
        {
            // An element has one parent at most, so adding it moves it out of its old parent
            // first.
            if (child.parent != null)
                child.parent.removeChild(child);
            children.Add(child);
            child.parent = this;
            // The transforms are linked the same way as the elements.
            child.transform.Parent = transform;
        }

        public void removeChild(Element child)
        {
            // Removing an element that is not a child does nothing.
            if (children.Remove(child))
            {
                child.parent = null;
                child.transform.Parent = null;
            }
        }

        #endregion

        #region Update and draw

        public void Update()
        {
            // A disabled element skips its whole subtree.
            if (enabled)
                DoUpdate();
        }

        /// <summary>
        /// Updates the element; the base updates the children.
        /// </summary>
        protected virtual void DoUpdate()
        {
            // Iterates a copy so that children can add or remove elements during their update
            // without breaking the loop.
            foreach (Element child in children.ToArray())
                child.Update();
        }

        /// <summary>
        /// Draws the element and its children with the world matrix of its parent and the colour it inherits.
        /// </summary>
        public virtual void Draw(Matrix parentWorld, Vector4 color)
        {
            // An invisible element hides its whole subtree.
            if (!visible)
                return;
            // The own matrix comes first and the parent's after, so the child's placement is
            // relative to its parent.
            Matrix world = transform.Matrix * parentWorld;
            // Subclasses can change the colour in OwnColor, and children inherit the result.
            Vector4 own = OwnColor(color);
            DrawOwn(world, own);
            foreach (Element child in children.ToArray())
                child.Draw(world, own);
        }

        protected virtual Vector4 OwnColor(Vector4 color)
        {
            return color;
        }

        protected virtual void DrawOwn(Matrix world, Vector4 color)
        {
        }

        #endregion

        public virtual void Dispose()
        {
            // Children are disposed but stay attached.
            foreach (Element child in children.ToArray())
                child.Dispose();
        }
    }
}
