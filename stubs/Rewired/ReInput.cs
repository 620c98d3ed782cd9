// Stand-in for the Rewired input plug-in: there is no device here, the host presses actions by name.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public static readonly PlayerHelper players = new PlayerHelper();

        public sealed class PlayerHelper
        {
            private readonly Dictionary<int, Player> m_Players = new Dictionary<int, Player>();

            public Player GetPlayer( int playerId )
            {
                if ( !m_Players.TryGetValue( playerId, out var player ) )
                {
                    m_Players[playerId] = player = new Player();
                }

                return player;
            }
        }
    }

    public sealed class Player
    {
        /// <summary>
        /// The frame in which each action reads as pressed.
        /// </summary>
        private readonly Dictionary<string, int> m_DownFrame = new Dictionary<string, int>();

        /// <summary>
        /// Presses an action (for the host): it reads as down in the next frame only.
        /// </summary>
        public void Press( string actionName )
        {
            m_DownFrame[actionName] = Time.frameCount + 1;
        }

        public bool GetButtonDown( string actionName )
        {
            return m_DownFrame.TryGetValue( actionName, out var frame ) && frame == Time.frameCount;
        }
    }
}
