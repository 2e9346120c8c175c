/*
 * Puts the localized string for Key into the TextMeshPro on this object on Awake and again on each
 * language change, and unsubscribes on destroy. Two context-menu actions either clear the font and
 * text, or put OriginStringValue back into an empty text. Without a TextMeshPro component, every
 * method returns without doing anything.
 */
using XPlugin.Localization;
using UnityEngine;
using TMPro;

namespace XLocalization{
    public class TextMeshProHelper : MonoBehaviour{

        public string Key;
        public string OriginStringValue;
        
        [ContextMenu("调试-恢复文字")]
        void DebugRecover(){
            var textMeshPro = gameObject.GetComponent<TextMeshPro>();
            if (null == textMeshPro){
                return;
            }

            if (string.IsNullOrEmpty(textMeshPro.text)){
                textMeshPro.text = OriginStringValue;
            }
        }

        [ContextMenu("调试-清空引用")]
        void DebugClean(){
            var textMeshPro = gameObject.GetComponent<TextMeshPro>();
            if (null == textMeshPro){
                return;
            }

            textMeshPro.font = null;
            textMeshPro.text = "";
        }
        
        void Awake(){
            SetText();
            Localization.OnChangeLanguage += SetText;
        }

        void OnDestroy(){
            // Removing the handler keeps the static event from calling into a destroyed object.
            Localization.OnChangeLanguage -= SetText;
        }

        void SetText(){
            var textMeshPro = gameObject.GetComponent<TextMeshPro>();
            if (null == textMeshPro){
                return;
            }
            
            // An empty Key leaves whatever text the component already holds.
            if (!string.IsNullOrEmpty(Key)){
                textMeshPro.text = LocalizedUtil.ToLocalized(Key);
            }
        }
    }
}
