using Rewired;
using FreakLib.Pooling;
using CyvoNor.Management;
using UnityEngine;

namespace CyvoNor.Game
{
    /// <summary>
    /// Player controller.
    /// </summary>
    [RequireComponent(typeof(Rigidbody2D))]
    public class PlayerController : MonoBehaviour
    {
        /// <summary>
        /// Sprite child object.
        /// </summary>
        [SerializeField]
        private Transform m_Sprite = null;

        /// <summary>
        /// The dying sfx to play.
        /// </summary>
        [SerializeField]
        private GameObject[] m_DeathSfxs = null;

        /// <summary>
        /// The flapping sfx to play.
        /// </summary>
        [SerializeField]
        private GameObject m_FlapSfx = null;

        /// <summary>
        /// The dying fx to play.
        /// </summary>
        [SerializeField]
        private GameObject m_ExplodeVfxDark = null;

        /// <summary>
        /// The dying fx to play.
        /// </summary>
        [SerializeField]
        private GameObject m_ExplodeVfxBright = null;

        /// <summary>
        /// Link to the simulation state.
        /// </summary>
        [SerializeField]
        private Animator m_State = null;

        /// <summary>
        /// The players score.
        /// </summary>
        [SerializeField]
        private Score m_Score = null;

        /// <summary>
        /// Game manager.
        /// </summary>
        [SerializeField]
        private GameManager m_Manager = null;

        /// <summary>
        /// camera animator that will check for restart
        /// </summary>
        [SerializeField]
        private Animator m_CameraAnim = null;

        /// <summary>
        /// The player animator.
        /// </summary>
        [SerializeField]
        private Animator m_PlayerAnim = null;

        /// <summary>
        /// The gravity acceleration to apply.
        /// </summary>
        [SerializeField]
        private float m_Gravity = -10.0f;

        /// <summary>
        /// The flap thrust acceleration to apply.
        /// </summary>
        [SerializeField]
        private float m_FlapForce = 20.0f;

        /// <summary>
        /// The flap thrust acceleration to apply for the first time.
        /// </summary>
        [SerializeField]
        private float m_FirstFlapForce = 10.0f;

        /// <summary>
        /// The starting position at the start of the simulation in viewport space.
        /// </summary>
        [SerializeField]
        private Vector3 m_ViewportStartPosition = new Vector3( 0.33f, 0.5f, 0.0f );

        /// <summary>
        /// The minimum anim speed.
        /// </summary>
        [SerializeField]
        private float m_MinAnimSpeed = 0.1f;

        /// <summary>
        /// Anim speed per velocity multiplier.
        /// </summary>
        [SerializeField]
        private float m_AnimSpeedMultiplier = 0.33f;
        
        /// <summary>
        /// cached rigidbody
        /// </summary>
        private Rigidbody2D m_Rigidbody = null;

        /// <summary>
        /// Cache for rewired player.
        /// </summary>
        private Player m_Player = null;

        /// <summary>
        /// Flag set when the player should be moved.
        /// </summary>
        private bool m_MovePlayer = false;

        /// <summary>
        /// Flag set when the player ship should flap.
        /// </summary>
        private bool m_Flap = false;

        /// <summary>
        /// Flag to remember first flap.
        /// </summary>
        private bool m_FirstFlap = false;

        /// <summary>
        /// Gets or sets a value indicating whether the player should move.
        /// </summary>
        public bool MovePlayer
        {
            // GameStart sets this to start the simulation; OnEnable clears it again.
            get
            {
                return m_MovePlayer;
            }
            set
            {
                m_MovePlayer = value;
            }
        }

        /// <summary>
        /// Gets the player score.
        /// </summary>
        public Score PlayerScore
        {
            get{ return m_Score; }
        }

        /// <summary>
        /// Is this object invincible?
        /// </summary>
        public bool Invincible { get; set; }

        /// <summary>
        /// Cache components.
        /// </summary>
        private void Awake()
        {
            m_Rigidbody = GetComponent<Rigidbody2D>();
        }

        /// <summary>
        /// When enabled set the player to the simulation start position.
        /// </summary>
        private void OnEnable()
        {
            // Get world space
            var worldSpace = Camera.main.ViewportToWorldPoint(m_ViewportStartPosition);
            // z is dropped so the ship stays on the 2D gameplay plane.
            transform.position = new Vector3(worldSpace.x, worldSpace.y, 0.0f);

            // Reset the camera
            m_CameraAnim.SetTrigger( "Reset" );

            // Set move flag
            m_MovePlayer = false;

            // Reset FirstFlap
            m_FirstFlap = true;
        }

        /// <summary>
        /// Get the Rewired player.
        /// </summary>
        private void Start()
        {
            // Start runs before the first Update, so m_Player is set by the time Update polls it.
            m_Player = ReInput.players.GetPlayer( 0 );
        }

        /// <summary>
        /// Poll for flap and rotate ship accordingly
        /// </summary>
        private void Update()
        {
            // Handle pause
            if ( m_Player.GetButtonDown( "Pause" ) )
            {
                // Pause is checked before the movement code, so it can fire even before the game
                // has started.
                m_State.SetTrigger( "Pause" );
            }

            // Add level speed
            var direction = m_Rigidbody.velocity + ( Vector2.right * m_Manager.LevelSpeed );

            // Rotate the ship
            m_Sprite.right = direction.normalized;

            // Check flapping
            if ( m_Player.GetButtonDown( "Flap" ) )
            {
                // The input is latched here and used in FixedUpdate, so a tap is not lost when no
                // physics step runs in the same frame. Several taps between steps count as a
                // single flap.
                m_Flap = true;
            }
        }

        /// <summary>
        /// Add gravity and flap force to the ships rigidbody.
        /// </summary>
        private void FixedUpdate()
        {
            // Verify we may move
            if ( !m_MovePlayer )
            {
                // The flap animation is frozen while the ship is not moving.
                m_PlayerAnim.speed = 0.0f;
                return;
            }

            // Apply gravity
            ApplyGravity();

            // Apply flap
            DoFlap();

            // Update anim speed based on velocity
            UpdateAnimSpeed();
        }

        /// <summary>
        /// Add gravity depending on our mass.
        /// </summary>
        private void ApplyGravity()
        {
            // Gravity is scaled by mass, so m_Gravity acts as an acceleration regardless of the
            // rigidbody's mass.
            m_Rigidbody.AddForce( Vector2.up * m_Gravity * m_Rigidbody.mass, ForceMode2D.Force );
        }

        /// <summary>
        /// Flap impulse when flap is set on.
        /// </summary>
        private void DoFlap()
        {
            if ( m_Flap )
            {
                float force = m_FlapForce;

                // The first flap of a run uses its own strength, so the start from rest can be
                // tuned separately.
                if ( m_FirstFlap )
                {
                    m_FirstFlap = false;
                    force = m_FirstFlapForce;
                }

                // The impulse is scaled by mass, so it changes vertical speed by force. For
                // example, a flap of 20 adds 20 units per second upward.
                m_Rigidbody.AddForce( Vector2.up * force * m_Rigidbody.mass, ForceMode2D.Impulse );

                // Play sfx
                Pool.Borrow( m_FlapSfx, transform.position );

                // A flap pressed while the ship is not moving stays latched and fires on the first
                // physics step after movement starts.
                m_Flap = false;
            }
        }

        /// <summary>
        /// Update the flap animation speed based on the y velocity.
        /// </summary>
        private void UpdateAnimSpeed()
        {
            var speedY = m_Rigidbody.velocity.y;
            // Faster climbing speeds up the flap animation. For example, a y speed of 6 with
            // multiplier 0.33 gives 1.98. Falling is clamped to m_MinAnimSpeed.
            var speed = Mathf.Max(m_MinAnimSpeed, speedY * m_AnimSpeedMultiplier);

            m_PlayerAnim.speed = speed;
        }

        /// <summary>
        /// Check for ground collision.
        /// </summary>
        private void OnCollisionEnter2D( Collision2D c )
        {
            // Any solid collision kills the ship; pickups and gates are triggers and are handled
            // below.
            Die();
        }

        /// <summary>
        /// Pickup an item.
        /// </summary>
        private void OnTriggerEnter2D( Collider2D c )
        {
            // Any collider on the Pickups layer must have an IPickup component, otherwise this
            // will throw.
            if (c.gameObject.layer == LayerMask.NameToLayer( "Pickups" ) )
            {
                var p = c.GetComponent<IPickup>();
                p.OnPickup( this );
            }
        }

        /// <summary>
        /// On Death.
        /// </summary>
        private void Die()
        {
            // While invincible, collisions are ignored completely: no effects, no score report and
            // no state change.
            if (Invincible)
            {
                return;
            }

            // Do death sfx
            for ( int i = 0; i < m_DeathSfxs.Length; ++i )
            {
                Pool.Borrow( m_DeathSfxs[i], transform.position );
            }

            // Play death vfx
            Pool.Borrow( m_ExplodeVfxDark, transform.position + Vector3.back );
            // The effects spawn one unit toward the camera so they draw in front of the level.
            Pool.Borrow( m_ExplodeVfxBright, transform.position + Vector3.back );

            // Disable
            gameObject.SetActive( false );

            // Report score
            m_Score.ReportScore();

            // Reset
            transform.position = m_ViewportStartPosition;

            // Set state
            m_State.SetTrigger( "EndSimulation" );

            // Report
            m_Manager.EndGame();
        }
    }
}
