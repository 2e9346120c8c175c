/*
 * Scene singleton that, on Start, initializes every OrderCharacter, indexes them by CharacterID,
 * and then initializes the main character and sets hasInit. It also looks characters up by id,
 * moves the camera to the main character and picks the special-order sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using GameClient;

namespace Game
{
    public class OrderManager : Singleton<OrderManager>
    {
        public MainCharacter mainCharacter;
        public OrderCharacter[] OrderCharacterArr;
        public Sprite[] sprite_SpecialOrder;
        public bool hasInit;
        Dictionary<int, OrderCharacter> OrderCharacterDict = new Dictionary<int, OrderCharacter>();

        void Start()
        {
            foreach (OrderCharacter orderCharacter in OrderCharacterArr)
            {
                orderCharacter.Init();
                // Dictionary.Add throws on a duplicate CharacterID, which stops Start before
                // mainCharacter.Init runs and before hasInit is set.
                OrderCharacterDict.Add(orderCharacter.CharacterID, orderCharacter);
            }
            mainCharacter.Init();
            hasInit = true;
        }

        public OrderCharacter GetOrderCharacter(int id)
        {
            // An unknown id logs an error and returns null, so callers must check the result.
            if (!OrderCharacterDict.ContainsKey(id))
            {
                Debug.LogError("错误，未找到角色" + id);
                return null;
            }

            return OrderCharacterDict[id];
        }

        /// <summary>
        /// 相机移动到老船长身边
        /// </summary>
        /// <param name="callBack"></param>
        public void MoveToMainCharacter(CallBack callBack)
        {
            //因为2.5D 透视  所以z轴位置 
            SmoothFollow.Ins.MoveToDropArea(new Vector3(mainCharacter.transform.position.x, mainCharacter.transform.position.y, -10f), 1f, () =>
            {
                callBack?.Invoke();
            });
        }

        public Sprite GetSpecialOrderSprite()
        {
            //获取表顺序
            int type = Client.Ins.Order.UnlockOrderNumSpecialOrderReady - 1; //获取大工单分类
            if (type < 0)
            {
                type = 0;
            }
            else if (type >= sprite_SpecialOrder.Length)
            {
                type = sprite_SpecialOrder.Length - 1;
            }
            return sprite_SpecialOrder[type];
        }
    }
}
