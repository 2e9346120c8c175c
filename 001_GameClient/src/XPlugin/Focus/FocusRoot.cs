/*
 * Per-root values FocusManager reads to group and rank containers.
 */
using UnityEngine;
namespace XPlugin.Focus
{
    public class FocusRoot : MonoBehaviour
    {
        public int PriorityLevel = 0;
        public int RootLayer = 0;
    }
}
