// Stand-in for the Unity engine's scene objects (Object, GameObject, Component, Transform,
// MonoBehaviour and the coroutine yields). Host.cs runs their messages the way Unity does.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Clones a game object with its children and components. The clone's fields are copies of
        /// the original's, and each cloned component belongs to its own cloned game object.
        /// </summary>
        public static GameObject Instantiate( GameObject original )
        {
            return Host.Clone( original, null );
        }
    }

    public sealed class GameObject : Object
    {
        /// <summary>
        /// The components, the transform first.
        /// </summary>
        internal readonly List<Component> m_Components = new List<Component>();

        private bool m_ActiveSelf = true;

        public GameObject( string name )
        {
            this.name = name;
            transform = Bind( new Transform() );
            Host.Objects.Add( this );
        }

        public Transform transform { get; }

        public int layer { get; set; }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && ( transform.parent == null || transform.parent.gameObject.activeInHierarchy ); }
        }

        public void SetActive( bool value )
        {
            if ( m_ActiveSelf != value )
            {
                m_ActiveSelf = value;
                Host.Refresh( this );
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = Bind( new T() );
            Host.Refresh( this );
            return component;
        }

        public T GetComponent<T>()
        {
            foreach ( var component in m_Components )
            {
                if ( component is T found )
                {
                    return found;
                }
            }

            return default( T );
        }

        internal T Bind<T>( T component ) where T : Component
        {
            component.m_GameObject = this;
            m_Components.Add( component );
            return component;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return m_GameObject.transform; } }

        public override string name
        {
            get { return m_GameObject.name; }
            set { m_GameObject.name = value; }
        }

        /// <summary>
        /// The first component of type T on this object; T may be an interface.
        /// </summary>
        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        /// <summary>
        /// The components of type T on this object and all below it.
        /// </summary>
        public T[] GetComponentsInChildren<T>( bool includeInactive )
        {
            var found = new List<T>();
            Collect( transform, includeInactive, found );
            return found.ToArray();
        }

        private static void Collect<T>( Transform t, bool includeInactive, List<T> found )
        {
            if ( !includeInactive && !t.gameObject.activeInHierarchy )
            {
                return;
            }

            foreach ( var component in t.gameObject.m_Components )
            {
                if ( component is T c )
                {
                    found.Add( c );
                }
            }

            foreach ( var child in t.m_Children )
            {
                Collect( child, includeInactive, found );
            }
        }

        /// <summary>
        /// A copy of this component for a clone; MonoBehaviour clears its message state.
        /// </summary>
        internal virtual Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    /// <summary>
    /// Position and direction, without rotation or scale: a child keeps its offset to its parent.
    /// </summary>
    public sealed class Transform : Component
    {
        internal Vector3 m_LocalPosition;

        internal readonly List<Transform> m_Children = new List<Transform>();

        private Transform m_Parent;

        public Transform parent { get { return m_Parent; } }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.position + m_LocalPosition; }
            set { m_LocalPosition = m_Parent == null ? value : value - m_Parent.position; }
        }

        /// <summary>
        /// The direction the object faces.
        /// </summary>
        public Vector3 right { get; set; } = Vector3.right;

        public int childCount { get { return m_Children.Count; } }

        public Transform GetChild( int index ) { return m_Children[index]; }

        /// <summary>
        /// Moves this under a new parent, keeping its world position.
        /// </summary>
        public void SetParent( Transform newParent )
        {
            var world = position;
            if ( newParent != m_Parent )
            {
                m_Parent?.m_Children.Remove( this );
                m_Parent = newParent;
                m_Parent?.m_Children.Add( this );
            }

            position = world;
            Host.Refresh( gameObject );
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool m_Awake;
        internal bool m_Enabled;
        internal bool m_Started;

        /// <summary>
        /// Runs the routine up to its first yield now, and on from there in the frames that follow.
        /// </summary>
        public Coroutine StartCoroutine( IEnumerator routine )
        {
            var coroutine = new Coroutine( this, routine );
            Host.Coroutines.Add( coroutine );
            Host.Step( coroutine );
            return coroutine;
        }

        internal override Component Copy()
        {
            var copy = (MonoBehaviour)base.Copy();
            copy.m_Awake = copy.m_Enabled = copy.m_Started = false;
            return copy;
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal object m_Wait;
        internal float m_ResumeAt;
        internal int m_Frame;

        internal Coroutine( MonoBehaviour owner, IEnumerator routine )
        {
            m_Owner = owner;
            m_Routine = routine;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;

        public WaitForSeconds( float seconds ) { m_Seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate { }

    public sealed class WaitForEndOfFrame { }
}
