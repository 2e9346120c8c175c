/*
 * Scroller cell for one language. It shows the language's button text twice and marks itself
 * chosen when its enum name equals the "lang" value in PlayerPrefsAES. A click on a different
 * language sends User.changeLanguage, switches the menu language and notifies listeners.
 * EventOnChangeLanguage then makes every enabled cell recompute its chosen state.
 */
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using GameClient;
using OSA;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.Json;
using XPlugin.Localization;
using XPlugin.Security;
using XUI;

namespace UI
{
    public class LanguageItem : SimpleCellView
    {
    
        public Text TxtLang1;
        public Text TxtLang2;
        public GameObject Obj_Choose;
        public GameObject Obj_NotChoose;
        private LanguageEnum _lang;
    
        private void OnEnable()
        {
            PlayerModule.EventOnChangeLanguage.Register(OnEvent);
        }

        private void OnDisable()
        {
            PlayerModule.EventOnChangeLanguage.Remove(OnEvent);
        }

 
        public override void UpdateCell(CellViewsHolder holder, object data)
        {
            // The cell data must be a boxed LanguageEnum; any other type makes this cast throw.
            _lang = (LanguageEnum)data;
            TxtLang1.text = Localization.GetLanguageBtnText(_lang);
            TxtLang2.text = Localization.GetLanguageBtnText(_lang);
            OnEvent();
        }

        public void OnBtnChangeLanguageClick()
        {
            // The comparison uses the enum name against the stored pref, so clicking the language
            // already chosen does nothing.
            if (_lang.ToString() != PlayerPrefsAES.GetString("lang")) {
                JObject body = new JObject {{"lang", _lang.ToString()}};
                // No callback is passed here, and the local switch below runs right after the
                // call.
                Client.Ins.NewNetWork.Req("User.changeLanguage", body);
                UIMod<ModMenu>.Ins.ChangeLanguage(_lang);
                Localization.OnChangeLanguage?.Invoke();
                if (PlayerModule.EventOnChangeLanguage != null) PlayerModule.EventOnChangeLanguage.Trigger();
                if (MainDialog.Ins)
                {
                    // The pass card view is refreshed only while the pass is in the Playing state.
                    if (MainDialog.Ins.PassCardState == EPassCardState.Playing)
                    {
                        MainDialog.Ins.RenovatePassInfoInView();
                    }
                } 
             
            }
            
        }
        
        public void OnEvent(ClientEvent eve = null, params object[] args)
        {
            // Selection is read from the stored pref, so it shows whatever value is saved there
            // when the event fires.
            var isSelect = _lang.ToString() == PlayerPrefsAES.GetString("lang");
            Obj_Choose.SetActive(isSelect);
            Obj_NotChoose.SetActive(!isSelect);
        }
    }
}
