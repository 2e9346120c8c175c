using UnityEngine;

namespace XUI
{
    /// <summary>
    /// The instances of one prefab that UIPool hands out. No closed instance is handed out again: a
    /// dialog's close effect leaves its buttons off and its main part shrunk to nothing
    /// (EffectManager.PopupDialogClose) and nothing turns them back on, and dialogs add to what they
    /// hold on each show (LevelUpgradeDialog's reward list, granted again at the next level), so each
    /// Spawn instantiates the prefab under the given parent and each Despawn destroys the instance.
    /// </summary>
    public class UIPoolObjList
    {
        public GameObject Spawn(GameObject prefab, Transform parent)
        {
            return Object.Instantiate(prefab, parent);
        }

        /// <summary>
        /// With destroy the pool destroys the instance itself.
        /// </summary>
        public void Despawn(GameObject ins, bool destroy)
        {
            if (!destroy && ins != null)
            {
                Object.Destroy(ins);
            }
        }

        public void Clean(bool destroy)
        {
        }
    }
}
