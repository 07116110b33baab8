using UnityEngine;
using EduUtils.Visual;

namespace EduUtils.Events
{
    /// <summary>
    /// The three mouse events. The games spell them two ways; both names of a pair are one value.
    /// </summary>
    public enum MouseEventType
    {
        MouseDown,
        MouseUp,
        CLICK,
        MOUSE_DOWN = MouseDown,
        MOUSE_UP = MouseUp,
        CLICKED = CLICK
    }

    /// <summary>
    /// Turns the mouse messages of its GameObject into one MouseEvent each.
    /// </summary>
    public abstract class GenericMouseEvent<T> : MonoBehaviour
    {
        public delegate void MouseDelegate(T target, MouseEventType type);
        public event MouseDelegate MouseEvent;

        protected abstract T getTarget();

        private void raise(MouseEventType type)
        {
            MouseDelegate handler = MouseEvent;
            if (handler != null)
            {
                handler(getTarget(), type);
            }
        }

        void OnMouseDown()
        {
            raise(MouseEventType.MouseDown);
        }

        void OnMouseUp()
        {
            raise(MouseEventType.MouseUp);
        }

        void OnMouseUpAsButton()
        {
            raise(MouseEventType.CLICK);
        }
    }

    public class MouseEventSystem : GenericMouseEvent<GameObject>
    {
        protected override GameObject getTarget()
        {
            return gameObject;
        }
    }

    public class SequenceMouseEvent : GenericMouseEvent<ObjectSequence>
    {
        protected override ObjectSequence getTarget()
        {
            return GetComponent<ObjectSequence>();
        }
    }

    /// <summary>
    /// Passes on the trigger and collision entries of its GameObject.
    /// </summary>
    public class ColliderEventSystem : MonoBehaviour
    {
        public delegate void ColliderDelegate(ColliderEventSystem eventTarget, Collider2D other);
        public event ColliderDelegate TriggerEntered;
        public event ColliderDelegate ColliderEntered;

        void OnTriggerEnter2D(Collider2D other)
        {
            ColliderDelegate handler = TriggerEntered;
            if (handler != null)
            {
                handler(this, other);
            }
        }

        void OnCollisionEnter2D(Collision2D collision)
        {
            ColliderDelegate handler = ColliderEntered;
            if (handler != null)
            {
                handler(this, collision.collider);
            }
        }
    }

    /// <summary>
    /// Tells when a particle effect is done.
    /// </summary>
    public class ParticleSystemEvent : MonoBehaviour
    {
        public delegate void ParticleSystemDelegate(ParticleSystemEvent target);
        public event ParticleSystemDelegate ParticleSystemDone;

        protected void dispatchParticleSystemDone()
        {
            ParticleSystemDelegate handler = ParticleSystemDone;
            if (handler != null)
            {
                handler(this);
            }
        }
    }

    public static class GameObjectExtensions
    {
        /// <summary>
        /// The T already on the GameObject, or a new one added to it.
        /// </summary>
        public static T GetOrAddComponent<T>(this GameObject go) where T : Component
        {
            T component = go.GetComponent<T>();
            if (component == null)
            {
                component = go.AddComponent<T>();
            }
            return component;
        }
    }
}
