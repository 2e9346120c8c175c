/*
 * Turns objects on or off once in Awake by the current Localization.Language: with show set, they
 * are active only when it is in langs, and with show cleared, only when it is not. An empty
 * Targets array toggles this GameObject itself.
 */
using System.Linq;
using UnityEngine;

namespace XPlugin.Localization
{
    public class ShowByLang : MonoBehaviour
    {
        [NaughtyAttributes.ReorderableList]
        public LanguageEnum[] langs;
        public bool show;
        [NaughtyAttributes.ReorderableList]
        public UnityEngine.GameObject[] Targets;
        void Awake()
        {
            var isShow = langs.Any(lang => lang == Localization.Language);
            if (!show)
            {
                isShow = !isShow;
            }
            if (Targets.Length == 0)
            {
                gameObject.SetActive(isShow);
            }
            else
            {
                foreach (var target in Targets)
                {
                    target.SetActive(isShow);    
                }
            }
        }
    }
}
