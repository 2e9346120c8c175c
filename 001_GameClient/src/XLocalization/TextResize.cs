/*
 * Sets the font size of the legacy Text on this object from a per-language table, once on Awake
 * and again on each language change.
 */
using System.Collections.Generic;
using XPlugin.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace XLocalization{
    public class TextResize : MonoBehaviour{
     
        public LanguageWordSize[] WordSizesArr;
		
     
        Dictionary<LanguageEnum, int> WordSizeDict;
     
        void Awake(){
            WordSizeDict = new Dictionary<LanguageEnum, int>();
            foreach (var wordSize in WordSizesArr){
                // If WordSizesArr lists the same language twice, Add throws.
                WordSizeDict.Add(wordSize._languageEnum, wordSize.wordSize);
            }
            RefreshSize();
            Localization.OnChangeLanguage += RefreshSize;
        }
        
        void OnDestroy(){
            Localization.OnChangeLanguage -= RefreshSize;
        }
     
        public void RefreshSize(){
            Text textComponent = gameObject.GetComponent<Text>();
            if (null == textComponent){
                return;
            }
            
            // A language missing from the table keeps the current size; e.g. if only two languages
            // are listed, switching to a third leaves fontSize unchanged.
            if (WordSizeDict.ContainsKey(Localization.Language)){
                textComponent.fontSize = WordSizeDict[Localization.Language];
            }
        }
    }
}
