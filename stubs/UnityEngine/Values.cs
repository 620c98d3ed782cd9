// Stand-in for the Unity engine's value types (Vector2, Vector3, Bounds, LayerMask, Mathf, Random),
// written from what this project calls. It is not Unity: only the members the game uses.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A 2D vector.
    /// </summary>
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2( float x, float y )
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero { get { return new Vector2( 0.0f, 0.0f ); } }
        public static Vector2 up { get { return new Vector2( 0.0f, 1.0f ); } }
        public static Vector2 right { get { return new Vector2( 1.0f, 0.0f ); } }

        /// <summary>
        /// The vector with length 1, or zero for a vector too short to have a direction.
        /// </summary>
        public Vector2 normalized
        {
            get
            {
                float length = (float)Math.Sqrt( x * x + y * y );
                return length > 1e-5f ? new Vector2( x / length, y / length ) : zero;
            }
        }

        public static Vector2 operator +( Vector2 a, Vector2 b ) { return new Vector2( a.x + b.x, a.y + b.y ); }
        public static Vector2 operator *( Vector2 a, float d ) { return new Vector2( a.x * d, a.y * d ); }
        public static implicit operator Vector3( Vector2 v ) { return new Vector3( v.x, v.y, 0.0f ); }
        public static implicit operator Vector2( Vector3 v ) { return new Vector2( v.x, v.y ); }
    }

    /// <summary>
    /// A 3D vector.
    /// </summary>
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3( float x, float y, float z )
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3( 0.0f, 0.0f, 0.0f ); } }
        public static Vector3 right { get { return new Vector3( 1.0f, 0.0f, 0.0f ); } }
        public static Vector3 back { get { return new Vector3( 0.0f, 0.0f, -1.0f ); } }

        /// <summary>
        /// Multiplies two vectors component by component.
        /// </summary>
        public static Vector3 Scale( Vector3 a, Vector3 b ) { return new Vector3( a.x * b.x, a.y * b.y, a.z * b.z ); }

        public static Vector3 operator +( Vector3 a, Vector3 b ) { return new Vector3( a.x + b.x, a.y + b.y, a.z + b.z ); }
        public static Vector3 operator -( Vector3 a, Vector3 b ) { return new Vector3( a.x - b.x, a.y - b.y, a.z - b.z ); }
        public static Vector3 operator *( Vector3 a, float d ) { return new Vector3( a.x * d, a.y * d, a.z * d ); }
    }

    /// <summary>
    /// An axis aligned box.
    /// </summary>
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;

        public Bounds( Vector3 center, Vector3 size )
        {
            this.center = center;
            extents = size * 0.5f;
        }

        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }

        /// <summary>
        /// Grows the box so that it holds the given one too.
        /// </summary>
        public void Encapsulate( Bounds bounds )
        {
            Vector3 a = min, b = max, c = bounds.min, d = bounds.max;
            var low = new Vector3( Math.Min( a.x, c.x ), Math.Min( a.y, c.y ), Math.Min( a.z, c.z ) );
            var high = new Vector3( Math.Max( b.x, d.x ), Math.Max( b.y, d.y ), Math.Max( b.z, d.z ) );
            center = ( low + high ) * 0.5f;
            extents = ( high - low ) * 0.5f;
        }
    }

    /// <summary>
    /// A set of layers as bits; layer names come from the host's project settings.
    /// </summary>
    public struct LayerMask
    {
        public int value;

        /// <summary>
        /// The layer index of a name in Host.LayerNames, or -1.
        /// </summary>
        public static int NameToLayer( string layerName )
        {
            return Array.IndexOf( Host.LayerNames, layerName );
        }
    }

    public static class Mathf
    {
        public static float Max( float a, float b ) { return Math.Max( a, b ); }
    }

    public static class Random
    {
        private static readonly System.Random s_Random = new System.Random();

        /// <summary>
        /// A whole number from min up to, but not including, max.
        /// </summary>
        public static int Range( int min, int max ) { return s_Random.Next( min, max ); }
    }

    public static class Debug
    {
        public static void Log( object message ) { Console.WriteLine( message ); }
    }

    public class UnityException : Exception
    {
        public UnityException( string message ) : base( message ) { }
    }

    [AttributeUsage( AttributeTargets.Field )]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage( AttributeTargets.Class )]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent( Type type ) { }
    }
}
