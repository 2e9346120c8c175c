/*
 * A layout variant that binds a SweetItemData through BindData, casting the object and loading the
 * item's icon into Icon.
 */
using GameClient;
using OSA;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class SweetHelpBaseItemUILayout : MonoBehaviour
    {
        public Image Icon;
        private SweetItemData _data;
        public void BindData(object data)
        {
            _data = data as SweetItemData;
            _data.LoadIcon(Icon);
        }

        public void OnClickSelf()
        {
            
        }
    }
}
