// Stand-in for Lean Touch: only the swipe threshold that the game's own touch controller reads.
using UnityEngine;

namespace Lean.Touch
{
    public class LeanTouch : MonoBehaviour
    {
        /// <summary>In pixels.</summary>
        public float SwipeThreshold = 50f;
    }
}
