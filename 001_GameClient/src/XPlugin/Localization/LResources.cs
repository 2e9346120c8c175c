using XPlugin.Update;
using Object = UnityEngine.Object;

namespace XPlugin.Localization
{
    /// <summary>
    /// Loads an asset that may have a per-language version: "&lt;lang&gt;/&lt;path&gt;" (e.g.
    /// "jp/UI/CommonTip") is tried first, then the shared "&lt;path&gt;", both through UResources.
    /// </summary>
    public static class LResources
    {
        public static T Load<T>(string path) where T : Object
        {
            var localized = UResources.Load<T>(Localization.Language + "/" + path);
            return localized != null ? localized : UResources.Load<T>(path);
        }
    }
}
