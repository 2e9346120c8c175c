/*
 * Sub-event that plays a guide dialogue one line at a time. It looks up the guide data for the
 * parsed id, shows each description in TalkGuideDialog, and waits until the dialog's GuideAction
 * callback marks that line done before it shows the next.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UI;
using UnityEngine;
using XUI;

namespace GameClient
{
    using XPlugin.Data.JsonLiteDB;
    using TableReader = XPlugin.Data.JsonLiteDB.JsonLiteDB.TableReader;

    public class Chat : SubEventActionBase
    {
        private int guidId;
        public override IEnumerator DoAction()
        {
            GuideData data = Client.Ins.Guide.GetGuideDataByID(-1, guidId);
            // An unknown id only logs an error and ends the action at once.
            if (data == null)
            {
                Debug.LogError("没有对话：" + guidId);
                yield break;
            }
            var cnt = data.DesID.Count;
            for (int i = 0; i < cnt; i++)
            {
                var roleLeft = data.RoleLeft;
                var roleRight = data.RoleRight;
                var roleLeftIndex = data.RoleTalk[0];
                // RoleTalk is indexed by line number, so it needs at least as many entries as
                // DesID.
                var roleRightIndex = data.RoleTalk[i];
                var desID = data.DesID[i];
                TalkGuideDialog.Show(roleLeft, roleRight, roleLeftIndex, roleRightIndex, desID.ToString());
                bool done = false;
                XUI.SingleUiBehaviour<TalkGuideDialog>.Ins.GuideAction = () =>
                {
                    // Only the last line's callback closes the menu and raises ChatEnd with the
                    // guide id.
                    if (i == cnt - 1)
                    {
                        XUI.UIMod<ModMenu>.Ins.Back();
                        SubIslandModule.ChatEnd.Trigger(data.ID);
                    }
                    done = true;
                };

                yield return new WaitUntil(() => done);
            }
        }

        public Chat(TableReader db) : base(db)
        {
            // A non-numeric Param leaves guidId at 0.
            int.TryParse(Param, out guidId);
        }
    }
}
