/*
 * Flips the grey material on this object's Graphic, from the inspector context menu or an
 * on-screen button.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestUGUIGrey : MonoBehaviour
{
    [ContextMenu("toggle")]
    void Toggle()
    {
        UGUIGrey.SetGreyMaterail(GetComponent<Graphic>(), !UGUIGrey.IsGrey(GetComponent<Graphic>()), null);
    }

    private void OnGUI()
    {
        if (GUILayout.Button("Toggle"))
        {
            Toggle();
        }
    }
}
