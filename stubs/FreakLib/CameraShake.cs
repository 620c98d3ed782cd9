// Small working replacement for the maker's FreakLib camera shake, written from this project's call.
using System.Collections;
using UnityEngine;

namespace FreakLib.CameraShake
{
    public static class CameraShake
    {
        private static readonly System.Random s_Random = new System.Random();

        /// <summary>
        /// Moves the main camera by up to amount for duration seconds, then puts it back.
        /// </summary>
        public static void Shake( float duration, float amount )
        {
            var camera = Camera.main;
            var shaker = new GameObject( "CameraShake" ).AddComponent<Shaker>();
            shaker.StartCoroutine( DoShake( shaker.gameObject, camera.transform, duration, amount ) );
        }

        private static IEnumerator DoShake( GameObject shaker, Transform camera, float duration, float amount )
        {
            Debug.Log( $"Camera shake: {duration} s, {amount}" );
            var origin = camera.position;
            for ( float t = 0.0f; t < duration; t += Time.deltaTime )
            {
                float x = (float)( s_Random.NextDouble() * 2.0 - 1.0 ) * amount;
                float y = (float)( s_Random.NextDouble() * 2.0 - 1.0 ) * amount;
                camera.position = origin + new Vector3( x, y, 0.0f );
                yield return null;
            }

            camera.position = origin;
            shaker.SetActive( false );
        }

        /// <summary>
        /// Runs the shake.
        /// </summary>
        private sealed class Shaker : MonoBehaviour { }
    }
}
