/*
 * An empty MonoBehaviour component that declares no fields or behaviour.
 */
using UnityEngine;

namespace Game
{
    public class HomeGridLine : MonoBehaviour
    {
    }
}
