using FreakLib.Pooling;
using UnityEngine;

namespace CyvoNor.Game
{
    /// <summary>
    /// The coin pickup will increase the players flat score.
    /// </summary>
    public class CoinPickup : MonoBehaviour, IPickup
    {
        /// <summary>
        /// The sfx to play.
        /// </summary>
        [SerializeField]
        private GameObject m_PickupSfx = null;
        
        /// <summary>
        /// The score to give to the player when picked up.
        /// </summary>
        [SerializeField]
        private int m_ExtraScore = 2;
        
        /// <summary>
        /// Apply score to player.
        /// </summary>
        /// <param name="player">Player.</param>
        public void OnPickup( PlayerController player )
        {
            // Apply reward
            player.PlayerScore.score += m_ExtraScore;
            
            // Play sfx
            Pool.Borrow( m_PickupSfx, transform.position );
            // Deactivating removes the coin from play so it cannot be collected twice;
            // LevelSegment reactivates its children when the segment is enabled again.
            gameObject.SetActive( false );
        }
    }
}
