/*
 * Story building that shows either its broken sprite or its repaired one and toggles an extra
 * character. All of this follows a single flag, IsSpecialCharacterPutIntoBuilding, on the terrain
 * building data. Init applies both parts, and each refresh method can be called again on its own
 * when the flag changes.
 */
using UnityEngine;
using GameClient;

namespace Game
{
    /// <summary>
    /// 剧情的特殊建筑
    /// </summary>
    public class SpecialBuilding : MonoBehaviour
    {
        public SpriteRenderer img_Broken;
        public SpriteRenderer img_Building;
        public GameObject obj_SpecialCharacter;
        public void Init()
        {
            RefreshBuilding();
            RefreshSpecialCharacter();
        }

        /// <summary>
        /// 刷新破损
        /// </summary>
        public void RefreshBuilding()
        {
            if (Client.Ins.TerrainBuilding.IsSpecialCharacterPutIntoBuilding)
            {
                img_Broken.gameObject.SetActive(false);
                img_Building.gameObject.SetActive(true);
            }
            else
            {
                img_Broken.gameObject.SetActive(true);
                img_Building.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 刷新特殊材料掉落人物
        /// </summary>
        public void RefreshSpecialCharacter()
        {
            // The character is shown exactly when the repaired sprite is, both driven by the same
            // flag.
            obj_SpecialCharacter.SetActive(Client.Ins.TerrainBuilding.IsSpecialCharacterPutIntoBuilding);
        }
    }


}
