/*
 * A singleton component that gathers every IMod on its own object and its children in Awake and
 * loads each one in Start. It saves each module when it is destroyed, when the app quits, or when
 * the app pauses. Saving is skipped until loading has finished.
 */
using UnityEngine;

namespace YUtil.ModCtrl
{
    /// <summary>
    /// 模块管理器
    /// </summary>
    public class ModController : Singleton<ModController>
    {
        private IMod[] _mods;
        private bool _isLoad = false;
     
        protected override void Awake()
        {
            base.Awake();
            // GetComponentsInChildren also returns components on this GameObject, and by default
            // it leaves out inactive children.
            _mods = GetComponentsInChildren<IMod>();
        }

        private void Start()
        {
            LoadAllMod();
        }

        /// <summary>
        /// 注册（初始化）所有模块
        /// </summary>
        private void LoadAllMod()
        {
            foreach (var mod in _mods)
            {
                mod.Load();
            }
            Debug.Log("ModLoad_Finish");
            // The flag is set only after every Load has returned, so a Load that throws leaves
            // later saves disabled.
            _isLoad = true;
        }

        /// <summary>
        /// 保存所有模块
        /// </summary>
        private void SaveAllMod()
        {
            if (!_isLoad)
            {
                return;
            }

            foreach (var mod in _mods)
            {
                mod.Save();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            SaveAllMod();
        }

        private void OnApplicationQuit()
        {
            SaveAllMod();
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            // Only a pause saves, and resuming passes false, so a resume does nothing.
            if (pauseStatus)
            {
                SaveAllMod();
            }
        }
    }
}
