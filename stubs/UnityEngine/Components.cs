// Stand-in for the Unity engine's Camera, Animator, Renderer, 2D physics and PlayerPrefs. Nothing
// is drawn: a renderer is a blank placeholder with bounds, and an animator only keeps its
// parameters and prints each trigger.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// An orthographic camera, placed by its transform and looking along +z.
    /// </summary>
    public sealed class Camera : Component
    {
        public float orthographicSize = 5.0f;

        public float aspect = 16.0f / 9.0f;

        /// <summary>
        /// The scene's first active camera.
        /// </summary>
        public static Camera main
        {
            get
            {
                var cameras = Host.Active<Camera>();
                return cameras.Count > 0 ? cameras[0] : null;
            }
        }

        /// <summary>
        /// Viewport (0..1 across the screen, z the distance from the camera) to world space.
        /// </summary>
        public Vector3 ViewportToWorldPoint( Vector3 position )
        {
            var origin = transform.position;
            return new Vector3(
                origin.x + ( position.x - 0.5f ) * 2.0f * orthographicSize * aspect,
                origin.y + ( position.y - 0.5f ) * 2.0f * orthographicSize,
                origin.z + position.z );
        }

        /// <summary>
        /// World space to viewport.
        /// </summary>
        public Vector3 WorldToViewportPoint( Vector3 position )
        {
            var origin = transform.position;
            return new Vector3(
                ( position.x - origin.x ) / ( 2.0f * orthographicSize * aspect ) + 0.5f,
                ( position.y - origin.y ) / ( 2.0f * orthographicSize ) + 0.5f,
                position.z - origin.z );
        }
    }

    /// <summary>
    /// Keeps the parameters that are set (a trigger stays set, as no state machine takes it), and
    /// prints each trigger with its object's name.
    /// </summary>
    public sealed class Animator : Component
    {
        private readonly Dictionary<string, bool> m_Parameters = new Dictionary<string, bool>();

        public float speed = 1.0f;

        public void SetTrigger( string name )
        {
            m_Parameters[name] = true;
            Debug.Log( $"{this.name}: {name}" );
        }

        public void SetBool( string name, bool value ) { m_Parameters[name] = value; }

        public bool GetBool( string name ) { return m_Parameters.TryGetValue( name, out var value ) && value; }
    }

    /// <summary>
    /// A blank placeholder for a sprite: its bounds are a box of the given size around its position.
    /// </summary>
    public sealed class Renderer : Component
    {
        public Vector3 size;

        public Bounds bounds { get { return new Bounds( transform.position, size ); } }
    }

    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    /// <summary>
    /// A body moved by its velocity and the forces added to it. It has no gravity of its own.
    /// </summary>
    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity;

        public float mass = 1.0f;

        private Vector2 m_Force;

        private Vector2 m_Impulse;

        /// <summary>
        /// A force acts over the next step; an impulse changes the velocity at once in it.
        /// </summary>
        public void AddForce( Vector2 force, ForceMode2D mode )
        {
            if ( mode == ForceMode2D.Impulse )
            {
                m_Impulse += force;
            }
            else
            {
                m_Force += force;
            }
        }

        internal void Integrate( float dt )
        {
            velocity += ( m_Impulse + m_Force * dt ) * ( 1.0f / mass );
            m_Force = m_Impulse = Vector2.zero;
            transform.position += (Vector3)( velocity * dt );
        }
    }

    public class Collider2D : Component
    {
        public bool isTrigger;

        /// <summary>
        /// The body this collider moves with: on its object or above it.
        /// </summary>
        internal Rigidbody2D attachedRigidbody
        {
            get
            {
                for ( var t = transform; t != null; t = t.parent )
                {
                    var body = t.gameObject.GetComponent<Rigidbody2D>();
                    if ( body != null )
                    {
                        return body;
                    }
                }

                return null;
            }
        }
    }

    /// <summary>
    /// A box of the given size around its object's position.
    /// </summary>
    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size;

        internal static bool Overlap( BoxCollider2D a, BoxCollider2D b )
        {
            var d = a.transform.position - b.transform.position;
            return System.Math.Abs( d.x ) * 2.0f < a.size.x + b.size.x && System.Math.Abs( d.y ) * 2.0f < a.size.y + b.size.y;
        }
    }

    public sealed class Collision2D { }

    /// <summary>
    /// Keeps whole numbers by key in PlayerPrefs.txt (key=value lines) in the working directory, so
    /// they last from one launch to the next, as on a phone.
    /// </summary>
    public static class PlayerPrefs
    {
        private const string k_File = "PlayerPrefs.txt";

        private static Dictionary<string, int> s_Values;

        private static Dictionary<string, int> Values
        {
            get
            {
                if ( s_Values == null )
                {
                    s_Values = new Dictionary<string, int>();
                    foreach ( var line in File.Exists( k_File ) ? File.ReadAllLines( k_File ) : new string[0] )
                    {
                        var parts = line.Split( '=' );
                        s_Values[parts[0]] = int.Parse( parts[1] );
                    }
                }

                return s_Values;
            }
        }

        public static int GetInt( string key, int defaultValue )
        {
            return Values.TryGetValue( key, out var value ) ? value : defaultValue;
        }

        public static void SetInt( string key, int value )
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        private static void Save()
        {
            var lines = new List<string>();
            foreach ( var pair in Values )
            {
                lines.Add( $"{pair.Key}={pair.Value}" );
            }

            File.WriteAllLines( k_File, lines );
        }
    }
}
