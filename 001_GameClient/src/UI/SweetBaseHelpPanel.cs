/*
 * Base class for the help panels: subclasses override InitUI and may set Init, which is hidden
 * from the Inspector.
 */
using GameClient;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;


namespace UI
{
    public class SweetBaseHelpPanel : MonoBehaviour
    {
        [HideInInspector] public bool Init;
        public virtual void InitUI() { }
    }
}
