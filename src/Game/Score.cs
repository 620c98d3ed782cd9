using UnityEngine;

namespace CyvoNor.Game
{
    /// <summary>
    /// The score of the current run, shared by the player and the level.
    /// </summary>
    public class Score : MonoBehaviour
    {
        /// <summary>
        /// The score of the current run.
        /// </summary>
        public int score = 0;

        /// <summary>
        /// Start every run at zero.
        /// </summary>
        private void OnEnable()
        {
            score = 0;
        }

        /// <summary>
        /// Keep the best score of all runs in the preferences.
        /// </summary>
        public void ReportScore()
        {
            if ( score > PlayerPrefs.GetInt( "Highscore", 0 ) )
            {
                PlayerPrefs.SetInt( "Highscore", score );
            }
        }
    }
}
