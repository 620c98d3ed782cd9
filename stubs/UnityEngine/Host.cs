// Stand-in for the Unity engine's player loop, scene loading and message calls. Unity itself is the
// host program and is not rebuilt: this runs frames at 60 a second with 0.02 s physics steps, and
// calls Awake, OnEnable, Start, Update, FixedUpdate, OnDisable, OnCollisionEnter2D and
// OnTriggerEnter2D by name, as Unity does. The host (example/) registers scene builders and layer
// names, loads the first scene and runs frames.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>
        /// Scene builders by build index, as the build settings list the scenes.
        /// </summary>
        public static readonly List<Action> Scenes = new List<Action>();

        /// <summary>
        /// Layer names by index, as the project settings name them.
        /// </summary>
        public static readonly string[] LayerNames = new string[32];

        internal static readonly List<GameObject> Objects = new List<GameObject>();

        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();

        internal static int s_PendingScene = -1;

        private static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();

        private static HashSet<(Collider2D, Collider2D)> s_Touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>
        /// While above 0, a scene or a clone is being built and its messages wait.
        /// </summary>
        private static int s_Suspended;

        private static int s_Steps;

        /// <summary>
        /// Drops the objects of the scene before and builds the scene with that build index. Awake
        /// and OnEnable run once the builder has made and wired the whole scene.
        /// </summary>
        public static void Load( int index )
        {
            Objects.Clear();
            Coroutines.Clear();
            s_Touching.Clear();
            s_Suspended++;
            Scenes[index]();
            s_Suspended--;
            Debug.Log( $"Scene {index} loaded" );
            foreach ( var go in Objects.ToArray() )
            {
                if ( go.transform.parent == null )
                {
                    Refresh( go );
                }
            }
        }

        /// <summary>
        /// Runs one frame: the physics steps that fall in it, then Start, Update, coroutines, the end
        /// of the frame and a pending scene load.
        /// </summary>
        public static void RunFrame()
        {
            Time.frameCount++;
            Time.deltaTime = Time.fixedDeltaTime;
            // 50 steps a second against 60 frames a second.
            while ( 6 * ( s_Steps + 1 ) <= 5 * Time.frameCount )
            {
                s_Steps++;
                RunStarts();
                Send( "FixedUpdate" );
                Simulate();
                Resume( c => c.m_Wait is WaitForFixedUpdate );
            }

            Time.deltaTime = 1.0f / 60.0f;
            RunStarts();
            Send( "Update" );
            Resume( c => ( c.m_Wait == null && c.m_Frame < Time.frameCount ) || ( c.m_Wait is WaitForSeconds && Time.time >= c.m_ResumeAt ) );
            Resume( c => c.m_Wait is WaitForEndOfFrame );

            if ( s_PendingScene >= 0 )
            {
                int index = s_PendingScene;
                s_PendingScene = -1;
                Load( index );
            }
        }

        /// <summary>
        /// Sends Awake and OnEnable, or OnDisable, where the object's active state in the hierarchy
        /// changed, to it and all below it. Each message runs once for one change.
        /// </summary>
        internal static void Refresh( GameObject go )
        {
            if ( s_Suspended > 0 )
            {
                return;
            }

            foreach ( var component in go.m_Components.ToArray() )
            {
                if ( component is Rigidbody2D body && !go.activeInHierarchy )
                {
                    // The body leaves the simulation and comes back at rest.
                    body.velocity = Vector2.zero;
                }

                if ( !( component is MonoBehaviour b ) )
                {
                    continue;
                }

                if ( go.activeInHierarchy && !b.m_Awake )
                {
                    b.m_Awake = true;
                    Send( b, "Awake", null );
                }

                if ( go.activeInHierarchy && !b.m_Enabled )
                {
                    b.m_Enabled = true;
                    Send( b, "OnEnable", null );
                }
                else if ( !go.activeInHierarchy && b.m_Enabled )
                {
                    b.m_Enabled = false;
                    Coroutines.RemoveAll( c => c.m_Owner == b );
                    Send( b, "OnDisable", null );
                }
            }

            foreach ( var child in go.transform.m_Children.ToArray() )
            {
                Refresh( child.gameObject );
            }
        }

        /// <summary>
        /// Clones an object and all below it; messages run once the whole clone is made.
        /// </summary>
        internal static GameObject Clone( GameObject original, Transform parent )
        {
            s_Suspended++;
            var clone = new GameObject( parent == null ? original.name + "(Clone)" : original.name );
            clone.layer = original.layer;
            clone.SetActive( original.activeSelf );
            clone.transform.right = original.transform.right;
            for ( int i = 1; i < original.m_Components.Count; i++ )
            {
                clone.Bind( original.m_Components[i].Copy() );
            }

            clone.transform.SetParent( parent );
            clone.transform.m_LocalPosition = original.transform.m_LocalPosition;
            foreach ( var child in original.transform.m_Children )
            {
                Clone( child.gameObject, clone.transform );
            }

            s_Suspended--;
            Refresh( clone );
            return clone;
        }

        /// <summary>
        /// Moves a coroutine on to its next yield.
        /// </summary>
        internal static void Step( Coroutine c )
        {
            if ( !c.m_Routine.MoveNext() )
            {
                Coroutines.Remove( c );
                return;
            }

            c.m_Wait = c.m_Routine.Current;
            c.m_Frame = Time.frameCount;
            if ( c.m_Wait is WaitForSeconds wait )
            {
                c.m_ResumeAt = Time.time + wait.m_Seconds;
            }
        }

        /// <summary>
        /// The components of type T on objects active in the hierarchy.
        /// </summary>
        internal static List<T> Active<T>()
        {
            var found = new List<T>();
            foreach ( var go in Objects )
            {
                if ( go.activeInHierarchy )
                {
                    foreach ( var component in go.m_Components )
                    {
                        if ( component is T c )
                        {
                            found.Add( c );
                        }
                    }
                }
            }

            return found;
        }

        private static void Resume( Predicate<Coroutine> ready )
        {
            foreach ( var c in Coroutines.ToArray() )
            {
                if ( Coroutines.Contains( c ) && ready( c ) )
                {
                    Step( c );
                }
            }
        }

        private static void RunStarts()
        {
            foreach ( var b in Active<MonoBehaviour>() )
            {
                if ( b.m_Enabled && !b.m_Started )
                {
                    b.m_Started = true;
                    Send( b, "Start", null );
                }
            }
        }

        private static void Send( string message )
        {
            foreach ( var b in Active<MonoBehaviour>() )
            {
                if ( b.m_Enabled )
                {
                    Send( b, message, null );
                }
            }
        }

        /// <summary>
        /// Calls the named message on the behaviour if it has one.
        /// </summary>
        private static void Send( MonoBehaviour b, string message, object argument )
        {
            var key = ( b.GetType(), message );
            if ( !s_Messages.TryGetValue( key, out var method ) )
            {
                method = key.Item1.GetMethod( message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic );
                s_Messages[key] = method;
            }

            if ( method == null )
            {
                return;
            }

            try
            {
                method.Invoke( b, method.GetParameters().Length == 0 ? null : new[] { argument } );
            }
            catch ( TargetInvocationException e )
            {
                ExceptionDispatchInfo.Capture( e.InnerException ).Throw();
            }
        }

        /// <summary>
        /// Moves the bodies, then sends the enter messages of the box overlaps that begin in this step.
        /// </summary>
        private static void Simulate()
        {
            foreach ( var body in Active<Rigidbody2D>() )
            {
                body.Integrate( Time.fixedDeltaTime );
            }

            var colliders = Active<BoxCollider2D>();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            for ( int i = 0; i < colliders.Count; i++ )
            {
                for ( int j = i + 1; j < colliders.Count; j++ )
                {
                    BoxCollider2D a = colliders[i], b = colliders[j];
                    var body = a.attachedRigidbody;
                    if ( ( body != null && body == b.attachedRigidbody ) || !BoxCollider2D.Overlap( a, b ) )
                    {
                        continue;
                    }

                    touching.Add( ( a, b ) );
                    if ( s_Touching.Contains( ( a, b ) ) || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy )
                    {
                        continue;
                    }

                    bool trigger = a.isTrigger || b.isTrigger;
                    Dispatch( a, trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", trigger ? b : new Collision2D() );
                    Dispatch( b, trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", trigger ? a : new Collision2D() );
                }
            }

            s_Touching = touching;
        }

        private static void Dispatch( Collider2D collider, string message, object argument )
        {
            foreach ( var component in collider.gameObject.m_Components.ToArray() )
            {
                if ( component is MonoBehaviour b && b.m_Enabled )
                {
                    Send( b, message, argument );
                }
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float fixedDeltaTime { get { return 0.02f; } }

        /// <summary>
        /// Game time in seconds, from the frames run.
        /// </summary>
        public static float time { get { return frameCount / 60.0f; } }

        public static int frameCount { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single
    }

    public static class SceneManager
    {
        /// <summary>
        /// Loads the scene with that build index at the end of the frame, dropping the one before.
        /// </summary>
        public static void LoadScene( int sceneBuildIndex, LoadSceneMode mode )
        {
            Host.s_PendingScene = sceneBuildIndex;
        }
    }
}
