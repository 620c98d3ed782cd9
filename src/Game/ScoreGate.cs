using UnityEngine;

namespace CyvoNor.Game
{
    /// <summary>
    /// ScoreGate increments the players score.
    /// </summary>
    public class ScoreGate : MonoBehaviour, IPickup
    {
        /// <summary>
        /// The flat score to add to the players overall score.
        /// </summary>
        [SerializeField]
        private int m_GateScore = 1;

        /// <summary>
        /// Add score to given player.
        /// </summary>
        /// <param name="player">Player.</param>
        public void OnPickup( PlayerController player )
        {
            // Only the score is changed; the gate is not deactivated.
            player.PlayerScore.score += m_GateScore;
        }
    }
}
