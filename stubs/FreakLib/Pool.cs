// Small working replacement for the maker's FreakLib pooling library, written from this project's
// calls: returned instances are kept inactive and handed out again for the same prefab.
using System.Collections.Generic;
using UnityEngine;

namespace FreakLib.Pooling
{
    public static class Pool
    {
        private static readonly Dictionary<GameObject, Stack<GameObject>> s_Free = new Dictionary<GameObject, Stack<GameObject>>();

        private static readonly Dictionary<GameObject, GameObject> s_PrefabOf = new Dictionary<GameObject, GameObject>();

        /// <summary>
        /// A returned instance of the prefab, else a new one; placed at position and activated.
        /// </summary>
        public static GameObject Borrow( GameObject prefab, Vector3 position )
        {
            GameObject instance;
            if ( s_Free.TryGetValue( prefab, out var free ) && free.Count > 0 )
            {
                instance = free.Pop();
            }
            else
            {
                instance = Object.Instantiate( prefab );
                s_PrefabOf[instance] = prefab;
            }

            instance.transform.position = position;
            instance.SetActive( true );
            return instance;
        }

        /// <summary>
        /// Deactivates the instance and keeps it for the next Borrow of its prefab.
        /// </summary>
        public static void Return( GameObject instance )
        {
            instance.SetActive( false );
            var prefab = s_PrefabOf[instance];
            if ( !s_Free.TryGetValue( prefab, out var free ) )
            {
                s_Free[prefab] = free = new Stack<GameObject>();
            }

            free.Push( instance );
        }
    }
}
