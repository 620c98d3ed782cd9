using System;
using UnityEngine;

namespace CyvoNor.Game
{
    /// <summary>
    /// Describes a level piece. Its combined renderer bounds give the right edge used for spawning
    /// and removal, and its difficulty gates when it may be picked.
    /// </summary>
    public class LevelSegment : MonoBehaviour
    {
        /// <summary>
        /// The rendered layer mask to check for renderers.
        /// Connection between visual and bounds.
        /// </summary>
        [SerializeField]
        private LayerMask m_RenderLayerMask = default ( LayerMask );

        /// <summary>
        /// The level (score) where the segment unlocks.
        /// </summary>
        [SerializeField]
        private int m_DifficultyLevel = 0;

        /// <summary>
        /// The visual renderers for bounds check.
        /// </summary>
        private Renderer[] m_Renderers = null;

        /// <summary>
        /// Gets the segment bounds.
        /// </summary>
        public Bounds SegmentBounds
        {
            get
            { 
                // Combine all bounds
                if ( m_Renderers == null || m_Renderers.Length == 0 )
                {
                    // With no matching renderers the bounds are an empty box at the origin, which
                    // makes the segment's right edge x = 0.
                    return new Bounds( Vector3.zero, Vector3.zero );
                }

                // The first renderer's bounds are used as the starting value; starting from a
                // default Bounds would wrongly include the origin.
                Bounds bounds = m_Renderers[0].bounds;

                // Encapsulate vertex bounds
                for (int i = 1; i < m_Renderers.Length; i++)
                {
                    bounds.Encapsulate(m_Renderers[i].bounds);
                }

                return bounds;
            }
        }

        /// <summary>
        /// Gets the difficulty level.
        /// </summary>
        public int DifficultyLevel
        {
            get{ return m_DifficultyLevel; }
        }

        /// <summary>
        /// Create renderer collection through layer mask filter.
        /// </summary>
        private void Awake()
        {
            var renderers = GetComponentsInChildren<Renderer>(true);
            // A renderer is kept only if its layer bit is set in the mask. For example, layer 8 is
            // kept when mask & 256 is not zero.
            m_Renderers = Array.FindAll(renderers, r => (m_RenderLayerMask.value & (1 << r.gameObject.layer)) != 0);
        }

        /// <summary>
        /// Prepare children when being activated.
        /// </summary>
        private void OnEnable()
        {
            // Pickups deactivated during the previous use of this pooled segment are reactivated
            // for its next use.
            EnableChildren();
        }

        /// <summary>
        /// Enable all children.
        /// </summary>
        private void EnableChildren()
        {
            // Enable children
            for ( int i = 0; i < transform.childCount; i++ )
            {
                var child = transform.GetChild( i );
                // Only direct children are reactivated; deeper objects keep their current active
                // state.
                child.gameObject.SetActive( true );
            }
        }
    }
}
