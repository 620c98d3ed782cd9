using UnityEngine;
using Rewired;

namespace CyvoNor.Game
{
    /// <summary>
    /// Game start monitors if the player does a flap event and uses this to enable the simulation.
    /// </summary>
    public class GameStart : MonoBehaviour
    {
        /// <summary>
        /// The game transition state
        /// </summary>
        [SerializeField]
        private Animator m_State = null;

        /// <summary>
        /// Level manager.
        /// </summary>
        [SerializeField]
        private LevelController m_Level = null;

        /// <summary>
        /// Controller of the player ship.
        /// </summary>
        [SerializeField]
        private PlayerController m_PlayerController = null;

        /// <summary>
        /// The anim to indicate the tap input to the player.
        /// </summary>
        [SerializeField]
        private GameObject m_TapAnim = null;

        /// <summary>
        /// Rewired player.
        /// </summary>
        private Player m_Player = null;

        /// <summary>
        /// Flag to indicate if we did start the game.
        /// </summary>
        private bool m_DidStart = false;

        /// <summary>
        /// Get the Rewired player.
        /// </summary>
        private void Start()
        {
            // Player 0 is the only Rewired player read here; Start runs before the first Update,
            // so Update can rely on it being set.
            m_Player = ReInput.players.GetPlayer( 0 );
        }

        /// <summary>
        ///  Reset the did start flag.
        /// </summary>
        private void OnEnable()
        {
            // Cleared on every enable so that reactivating this object after a run waits for a
            // fresh flap.
            m_DidStart = false;

            m_TapAnim.SetActive( true );
        }

        /// <summary>
        /// Checks for the input if we did not start the game yet.
        /// </summary>
        private void Update()
        {
            // Once started, further flaps belong to PlayerController, so this component stops
            // reacting.
            if (m_DidStart)
            {
                return;
            }

            // Wait for flap
            if ( m_Player.GetButtonDown( "Flap" ) )
            {
                StartGame();
            }
        }

        /// <summary>
        /// Call this to initiate a game start to skip the title screen.
        /// </summary>
        public void StartGame()
        {
            // Set first so a second call in the same frame, or a later flap, cannot fire the start
            // trigger again.
            m_DidStart = true;

            m_TapAnim.SetActive( false );

            // Start the simulation
            m_State.SetTrigger( "SimulationStart" );
            // The level and the player both begin moving in the same frame, so the ship does not
            // drift relative to the scenery.
            m_Level.ShouldMoveLevel = true;
            m_PlayerController.MovePlayer = true;
        }
    }
}
