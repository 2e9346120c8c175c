using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// A Text whose content may hold links written &lt;a href=URL&gt;label&lt;/a&gt;. A click on the
    /// text raises onHrefClick with the link's URL (the first link when the text holds several);
    /// Hrefs lists them in order.
    /// </summary>
    public class HyperlinkText : Text, IPointerClickHandler
    {
        public class HrefClickEvent : UnityEvent<string>
        {
        }

        private static readonly Regex HrefRegex =
            new Regex(@"<a href=([^>\n\s]+)>(.*?)(</a>)", RegexOptions.Singleline);

        public HrefClickEvent onHrefClick = new HrefClickEvent();

        public List<string> Hrefs
        {
            get
            {
                var list = new List<string>();
                foreach (Match match in HrefRegex.Matches(text ?? ""))
                {
                    list.Add(match.Groups[1].Value.Trim('"', '\''));
                }
                return list;
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            var hrefs = Hrefs;
            if (hrefs.Count > 0)
            {
                onHrefClick.Invoke(hrefs[0]);
            }
        }
    }
}
