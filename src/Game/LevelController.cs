using FreakLib.Pooling;
using CyvoNor.Management;
using System.Collections.Generic;
using UnityEngine;

namespace CyvoNor.Game
{
    /// <summary>
    /// Keeps a chain of segments ordered left to right: new ones are appended at the right edge,
    /// and the oldest are returned to the pool once they leave the screen on the left.
    /// </summary>
    public class LevelController : MonoBehaviour
    {
        /// <summary>
        /// Game manager.
        /// </summary>
        [SerializeField]
        private GameManager m_Manager = null;

        /// <summary>
        /// Camera for viewport clipping.
        /// </summary>
        [SerializeField]
        private Camera m_Camera = null;

        /// <summary>
        /// The start segment.
        /// </summary>
        [SerializeField]
        private GameObject m_StartSegment = null;

        /// <summary>
        /// Prefabs of the level segments to pick from.
        /// </summary>
        [SerializeField]
        private GameObject[] m_Segments = null;

        /// <summary>
        /// The players score.
        /// </summary>
        [SerializeField]
        private Score m_Score = null;

        /// <summary>
        /// Flag to indicate if we should move the level. This will manipulate the segments velocity.
        /// </summary>
        private bool m_ShouldMoveLevel = false;

        /// <summary>
        /// The spawn segment threshold in viewport x position.
        /// </summary>
        [SerializeField]
        private float m_SpawnSegmentThreshold = 1.5f;

        /// <summary>
        /// The remove segment threshold in viewport x position.
        /// </summary>
        [SerializeField]
        private float m_RemoveSegmentThreshold = -0.5f;

        /// <summary>
        /// The spawn offset when spawning a new segment.
        /// </summary>
        [SerializeField]
        private Vector3 m_SpawnOffset = new Vector3( -0.05f, 0.0f, 0.0f );

        /// <summary>
        /// A collection of all currently active segments.
        /// </summary>
        private LinkedList<GameObject> m_ActiveSegments = new LinkedList<GameObject>();

        /// <summary>
        /// Gets or sets a value indicating whether <see cref="LevelController" /> should move.
        /// </summary>
        public bool ShouldMoveLevel
        {
            get
            {
                return m_ShouldMoveLevel;
            }
            set
            {
                m_ShouldMoveLevel = value;
            }
        }

        /// <summary>
        /// When enabled, this will create a level state and clear it before.
        /// </summary>
        private void OnEnable()
        {
            // Clearing before creating keeps exactly one start segment after every enable, and the
            // list is never empty afterwards, which ShouldSpawnNewSegment and ShouldRemoveSegment
            // both require.
            ClearLevel();
            CreateInitial();

            // The level stays still until GameStart sets the flag.
            m_ShouldMoveLevel = false;
        }

        /// <summary>
        /// Disable move flag when disabled.
        /// </summary>
        private void OnDisable()
        {
            // Stop level
            m_ShouldMoveLevel = false;
        }

        /// <summary>
        /// Actually Fix Update.
        /// </summary>
        private void FixedUpdate()
        {
            // Spawn
            while ( ShouldSpawnNewSegment() )
            {
                // A loop rather than a single spawn, so that several short segments can be added
                // in one step until the right edge is past the spawn threshold.
                SpawnNewSegment();
            }

            // Despawn
            while ( ShouldRemoveSegment() )
            {
                // This loop cannot empty the list: the last segment's right edge is always above
                // the spawn threshold after the loop above, and the remove threshold is lower.
                RemoveSegment();
            }

            // Move
            var velocity = m_ShouldMoveLevel ? new Vector2( -m_Manager.LevelSpeed, 0.0f ) : Vector2.zero;
            // Velocity is set on every physics step, so every segment, including ones spawned this
            // step, moves at the current LevelSpeed.
            MoveLevel( velocity );
        }

        /// <summary>
        /// Stop the level movement.
        /// </summary>
        public void StopLevel()
        {
            // Flag simulation stop
            m_ShouldMoveLevel = false;

            // Stop level
            MoveLevel( Vector2.zero );
        }

        /// <summary>
        /// Clear all active segments.
        /// </summary>
        private void ClearLevel()
        {
            if ( m_ActiveSegments.Count == 0 )
            {
                return;
            }

            // Walking from the tail and removing the last node each time keeps current valid,
            // because current has already stepped back before its node is removed.
            var current = m_ActiveSegments.Last;
            while ( current != null )
            {
                // Return to pool
                Pool.Return( current.Value );
                current = current.Previous;

                // Remove from active
                m_ActiveSegments.RemoveLast();
            }
        }

        /// <summary>
        /// Create the initial level.
        /// </summary>
        private void CreateInitial()
        {
            // Set spawn position
            var position = Vector3.zero;

            // Spawn initial
            var segment = Pool.Borrow( m_StartSegment, position );

            // Remember active segment
            m_ActiveSegments.AddLast( segment );

            // Parent under this
            segment.transform.SetParent( transform );
        }

        /// <summary>
        /// Apply the given velocity to all active segments.
        /// </summary>
        private void MoveLevel( Vector2 velocity )
        {
            for (var current = m_ActiveSegments.First; current != null; current = current.Next )
            {
                var segment = current.Value;

                // Set velocity
                var rb = segment.GetComponent<Rigidbody2D>();
                // Every segment prefab needs a Rigidbody2D, otherwise this will throw.
                rb.velocity = velocity;
            }
        }

        /// <summary>
        /// Check if we need to spawn a new segment.
        /// </summary>
        private bool ShouldSpawnNewSegment()
        {
            // Get last segment
            var lastSegment = m_ActiveSegments.Last.Value;

            // Check threshold
            return SegmentViewportXPosition( lastSegment ) <= m_SpawnSegmentThreshold;
        }

        /// <summary>
        /// Check if we want to remove a segment.
        /// </summary>
        private bool ShouldRemoveSegment()
        {
            // Fetch next segment to remove
            var toRemove = m_ActiveSegments.First.Value;

            // Check threshold
            return SegmentViewportXPosition( toRemove ) <= m_RemoveSegmentThreshold;
        }

        /// <summary>
        /// Spawn a new segment.
        /// </summary>
        private void SpawnNewSegment()
        {
            // Get position of last segment
            var lastSegment = m_ActiveSegments.Last.Value;
            // Only the x of the right edge is used, so new segments always spawn at y = 0 and z =
            // 0.
            var lastRightPosition = SegmentRightPosition(lastSegment);

            // Get valid set
            var difficulty = m_Score.score;
            // Only segments whose unlock level is at or below the current score are eligible. At
            // least one segment must have difficulty 0 (or at or below the score), otherwise the
            // index below goes out of range on an empty array.
            var validSegments = System.Array.FindAll( m_Segments, s => s.GetComponent<LevelSegment>().DifficultyLevel <= difficulty );

            // Create position in actual world space.
            var position = lastRightPosition + m_SpawnOffset;

            // Spawn new segment
            var index = Random.Range( 0, validSegments.Length );
            // The negative spawn offset overlaps the new segment slightly with the previous one, so
            // no gap appears between them.
            var segment = Pool.Borrow( validSegments[index], position );

            // Add to collection
            m_ActiveSegments.AddLast( segment );

            // Parent under this
            segment.transform.SetParent( transform );
        }

        /// <summary>
        /// Return the first on queue to the pool.
        /// </summary>
        private void RemoveSegment()
        {
            // Return first on queue
            Pool.Return( m_ActiveSegments.First.Value );

            // Also remove it from collection
            m_ActiveSegments.RemoveFirst();
        }

        /// <summary>
        /// Get viewport x position of a given segment.
        /// </summary>
        private float SegmentViewportXPosition( GameObject segment )
        {
            // Get right end position of segment
            var right = SegmentRightPosition( segment );

            // Remap to viewport space
            var viewport = ViewportPosition( right );

            // Grab x
            return viewport.x;
        }

        /// <summary>
        /// Get the right position of a segments bounds.
        /// </summary>
        private Vector3 SegmentRightPosition( GameObject segment )
        {
            // Get bounds
            var levelSegment = segment.GetComponent<LevelSegment>();

            if ( levelSegment == null )
            {
                // Every segment prefab must carry a LevelSegment component.
                throw new UnityException( $"No segment component on segment {segment.name}" );
            }

            // The bounds come from the renderers, so a segment whose renderers are all off the
            // render layer mask has a right edge at 0.
            var bounds = levelSegment.SegmentBounds;

            // Only x. For example, with bounds.max = (12, 3, 1) this gives (12, 0, 0).
            return Vector3.Scale( bounds.max, Vector3.right );
        }

        /// <summary>
        /// Convert a given world position to viewport position.
        /// </summary>
        /// <returns>The viewport position.</returns>
        /// <param name="worldPosition">World position.</param>
        private Vector3 ViewportPosition( Vector3 worldPosition )
        {
            return m_Camera.WorldToViewportPoint( worldPosition );
        }

        /// <summary>
        /// Convert a given viewport position to world position.
        /// </summary>
        /// <returns>The position.</returns>
        /// <param name="viewportPosition">Viewport position.</param>
        private Vector3 WorldPosition( Vector3 viewportPosition )
        {
            // Get world space & force 0
            var wp = m_Camera.ViewportToWorldPoint( viewportPosition );
            // z is forced to 0 because ViewportToWorldPoint uses the viewport z as its distance
            // from the camera.
            wp.z = 0.0f;

            return wp;
        }
    }
}
