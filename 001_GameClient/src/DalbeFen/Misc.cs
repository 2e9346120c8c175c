/*
 * An empty MonoBehaviour component that declares no fields, methods or Unity callbacks.
 */
using UnityEngine;

namespace DalbeFen
{
    public class Misc : MonoBehaviour
    {
    }
}
