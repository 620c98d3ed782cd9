namespace CyvoNor.Game
{
    /// <summary>
    /// Something the player ship collects when it flies through it.
    /// </summary>
    public interface IPickup
    {
        /// <summary>
        /// Called when the player touches the pickup.
        /// </summary>
        /// <param name="player">Player.</param>
        void OnPickup( PlayerController player );
    }
}
