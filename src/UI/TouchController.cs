using UnityEngine;

namespace CyvoNor.UI
{
    /// <summary>
    /// The touch controller of the game screen.
    /// </summary>
    public class TouchController : MonoBehaviour
    {
    }
}
