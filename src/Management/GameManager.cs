using CyvoNor.Game;
using CyvoNor.UI;
using FreakLib.CameraShake;
using System.Collections;
using UnityEngine;

namespace CyvoNor.Management
{
    /// <summary>
    /// The game manager is the main entity of the game.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// The players ship.
        /// </summary>
        [SerializeField]
        private PlayerController m_Player = null;

        /// <summary>
        /// The Level Controller
        /// </summary>
        [SerializeField]
        private LevelController m_Level = null;

        /// <summary>
        /// The touch controller.
        /// </summary>
        [SerializeField]
        private TouchController m_Controller = null;

        /// <summary>
        /// Animator component for the state machine.
        /// </summary>
        private Animator m_Animator = null;

        /// <summary>
        /// The anim state value storing the playtime.
        /// </summary>
        private float m_Time = 0.0f;

        /// <summary>
        /// Camera shake effect duration.
        /// </summary>
        [SerializeField]
        private float m_ShakeDuration = 1.0f;
        /// <summary>
        /// Camera shake strength amount
        /// </summary>
        [SerializeField]
        private float m_ShakeAmount = 2.0f;
        /// <summary>
        /// Level speed based on player difficulty
        /// </summary>
        [SerializeField]
        private float m_LevelSpeed = 1.0f;

        /// <summary>
        /// Level speed based on player difficulty
        /// </summary>
        public float LevelSpeed
        {
            // Read by the level and the player every frame, so changes take effect immediately.
            get { return m_LevelSpeed; }
            set { m_LevelSpeed = value; }
        }

        /// <summary>
        /// Cache anim component.
        /// </summary>
        private void Awake()
        {
            m_Animator = GetComponent<Animator>();
        }

        /// <summary>
        /// Set init done to true.
        /// </summary>
        private void Start()
        {
            // Set in Start, after all Awake calls, so the state machine leaves its initial state
            // only once the scene is initialized.
            m_Animator.SetBool("InitDone", true);
        }

        /// <summary>
        /// Update play time.
        /// </summary>
        private void Update()
        {
            m_Time += Time.deltaTime;
        }

        /// <summary>
        /// Reset the play time.
        /// </summary>
        public void ResetTime()
        {
            m_Time = 0.0f;
        }

        /// <summary>
        /// Start end game sequence.
        /// </summary>
        public void EndGame()
        {
            // Runs as a coroutine on this object, so it keeps going after the player object has
            // been deactivated.
            StartCoroutine(DoEndGame());
        }

        /// <summary>
        /// End level sequence.
        /// </summary>
        private IEnumerator DoEndGame()
        {
            // Shake camera
            CameraShake.Shake(m_ShakeDuration, m_ShakeAmount);

            // Wait for physics & state events
            yield return new WaitForFixedUpdate();
            // Waiting through a physics step and the end of the frame lets the EndSimulation
            // trigger and any pending collisions settle before the level is stopped.
            yield return new WaitForEndOfFrame();

            // Stop level
            m_Level.StopLevel();

            // Wait for fade to black
            yield return new WaitForSeconds(m_ShakeDuration);

            // Start game over
            m_Animator.SetTrigger( "GameOver" );
        }
    }
}
