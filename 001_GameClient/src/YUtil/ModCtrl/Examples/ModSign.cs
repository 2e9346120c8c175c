/*
 * A module whose Load writes today's date, formatted "yyyy-M-d", under a sign-in key through
 * PlayerPrefsAES; its Save does nothing.
 */
using System;
using XPlugin.Security;

namespace YUtil.ModCtrl.Examples
{
    public class ModSign : Singleton<ModSign> ,IMod
    {
        public void Load()
        {
            string lastSavedTimeKey = "last_saved_time_signIn";

            PlayerPrefsAES.SetString(lastSavedTimeKey, DateTime.Today.ToString("yyyy-M-d"));
        }

        public void Save()
        {
            
        }
    }
}
