/*
 * Defines the scripted steps a story can play. Each step is a SubEventActionBase subclass built
 * from one table row. Each constructor parses the row's Param string once, splitting fields on '|'
 * and values within a field on ','; GetItem also splits on '&'. The parsed values are stored in
 * fields, and malformed text throws during construction. DoAction returns a coroutine enumerator
 * that drives the island, NPCs, camera, UI or bag through Client.Ins and the Ins singletons. Most
 * steps yield until the tween, callback or dialog they start has finished, so whoever runs the
 * enumerators in turn waits for that step. The CharacterInit, CharacterFade and CharacterMove
 * helpers come from the base class.
 */
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using System.Globalization;
using Game;
using UnityEngine;
using XPlugin.Data.JsonLiteDB;
using XUI;
using Util;
using static Util.GALTAVIOUtil;
using UI;

namespace GameClient
{
    public class GetMission : SubEventActionBase
    {
        /// <summary>
        /// Filled once by the constructor; DoAction opens the tasks in this order.
        /// </summary>
        List<int> taskIdList = new List<int>();
        public GetMission(JsonLiteDB.TableReader db) : base(db)
        {
            // A Param such as "101|102" yields ids 101 and 102. An empty segment, such as one left
            // by a trailing '|', makes int.Parse throw.
            var idlist = Param.Split('|');

            foreach (var id in idlist)
            {
                taskIdList.Add(int.Parse(id));
            }
        }

        public override IEnumerator DoAction()
        {
            // Waits one frame before any task is opened.
            yield return null;

            foreach (var t in taskIdList)
            {
                Debug.LogError("接任务" + t);
                // Each id is logged and then handed to TriggerOpenTask, one call per id, with no
                // wait between them.
                Client.Ins.SubTask.TriggerOpenTask(t);
            }

            yield return null;
        }
    }
    
    public class BreakCloud : SubEventActionBase
    {
        private int unlockId;

        public BreakCloud(JsonLiteDB.TableReader db)
            : base(db)
        {
            // The whole Param is one integer with no separators.
            unlockId = int.Parse(Param);
        }
        public override IEnumerator DoAction()
        {
            // Captured by the callback closure; the WaitUntil below polls it every frame, so the
            // step ends only after SpecialUnlock invokes the callback.
            bool ifActionDone = false;
            Client.Ins.SubIsland.unlockMgr.SpecialUnlock(unlockId, () =>
            {
                ifActionDone = true;
            });
            yield return new WaitUntil(() => { return ifActionDone; });
        }
    }
    
    public class CharacterFadeInMoveFadeOut : SubEventActionBase
    {
        private Vector3Int pFrom, pTo;
        private int heroId;
        public CharacterFadeInMoveFadeOut(JsonLiteDB.TableReader db)
            : base(db)
        {
            // The format is "heroId|x,y|x,y". For example, "5|3,4|7,4" moves hero 5 from cell
            // (3,4,0) to cell (7,4,0); z is always 0.
            var pList = Param.Split('|');
            heroId = int.Parse(pList[0]);
            var strFrom = pList[1];
            var strTo = pList[2];
            var fromVecStr = strFrom.Split(',');
            var toVecStr = strTo.Split(',');
            pFrom = new Vector3Int(int.Parse(fromVecStr[0]), int.Parse(fromVecStr[1]), 0);
            pTo = new Vector3Int(int.Parse(toVecStr[0]), int.Parse(toVecStr[1]), 0);
        }
        public override IEnumerator DoAction()
        {
            // Places the character at the start cell before the fade, so it fades in there rather
            // than at its previous position; it then fades in over 3, moves, and fades out over 3.
            CharacterInit(heroId, pFrom);

            yield return CharacterFade(heroId, FadeType.FadeIn, 3);

            yield return CharacterMove(heroId, pTo);

            yield return CharacterFade(heroId, FadeType.FadeOut, 3);
        }
    }
    
    public class CharacterFadeIn : SubEventActionBase
    {
        private int heroId;
        private Vector3Int pos;
        /// <summary>
        /// Used when Param has only the two fields "heroId|x,y"; an optional third field overrides
        /// it.
        /// </summary>
        private float duration = 3;
        public CharacterFadeIn(JsonLiteDB.TableReader db)
            : base(db)
        {
            var pList = Param.Split('|');
            heroId = int.Parse(pList[0]);
            var posStr = pList[1].Split(',');
            pos = new Vector3Int(int.Parse(posStr[0]), int.Parse(posStr[1]), 0);

            if (pList.Length > 2)
            {
                // The invariant culture makes "1.5" parse with '.' as the decimal point whatever
                // the device locale is.
                duration = float.Parse(pList[2], CultureInfo.InvariantCulture);
            }
        }
        public override IEnumerator DoAction()
        {
            CharacterInit(heroId, pos);
            yield return CharacterFade(heroId, FadeType.FadeIn, duration);
        }
    }
    
    public class ItemFadeIn : SubEventActionBase
    {
        public int itemId;
        public Vector3Int pos;
        public ItemFadeIn(JsonLiteDB.TableReader db)
         : base(db)
        {
            var paramList = Param.Split('|');
            this.itemId = int.Parse(paramList[0]);
            var posStr = paramList[1].Split(',');
            pos = new Vector3Int(int.Parse(posStr[0]), int.Parse(posStr[1]), 0);
        }
        public override IEnumerator DoAction()
        {
            // The prop's original icon colour is captured, its alpha is set to 0 at once so it
            // never shows at full opacity, and then it tweens back to the captured colour over 3.
            var taskProp = Client.Ins.SubIsland.SpawnTaskProp(pos, itemId);
            var alp = taskProp.icon.color;
            taskProp.icon.color = new Color(alp.r, alp.g, alp.b, 0);
            var t = taskProp.icon.DOColor(alp, 3);

            yield return t.WaitForCompletion();
        }
    }
    
    public class CharacterShowDialogWithItem : SubEventActionBase
    {
        private int heroId;
        private int itemId;
        public CharacterShowDialogWithItem(JsonLiteDB.TableReader db)
            : base(db)
        {
            // Unlike most steps, this one splits Param on ',': "heroId,itemId".
            var paramList = Param.Split(',');
            heroId = int.Parse(paramList[0]);
            this.itemId = int.Parse(paramList[1]);
        }
        public override IEnumerator DoAction()
        {
            var npc = Client.Ins.SubIsland.SubNpcMgr[heroId];
            if (npc != null)
            {
                // An item id of 0 hides every bubble instead of showing one.
                if (itemId == 0)
                {
                    npc.HideAllBubbles();
                }
                else
                {
                    npc.ShowBubble(SubNpcBubbleType.slant, itemId);
                }
            }

            // Ends after one frame without waiting for the bubble, and also when no NPC has that
            // id.
            yield return null;
        }
    }
    
    public class HelperTrigger : SubEventActionBase
    {
        int itemId;
        public HelperTrigger(JsonLiteDB.TableReader db)
            : base(db)
        {
            itemId = int.Parse(Param);
        }

        public override IEnumerator DoAction()
        {
            // Polls each frame until the main dialog singleton exists, so ShowArrow is never
            // called on a null instance; the step stays here until that dialog is open.
            yield return new WaitUntil(() =>
            {
                return SingleUiBehaviour<SubisLandMainDialog>.Ins != null;
            });
            
            SingleUiBehaviour<SubisLandMainDialog>.Ins.ShowArrow(itemId);
        }
    }
    
    public class BuildProduce : SubEventActionBase
    {
        private int dataId;
        private List<SubItemAmount> products = new List<SubItemAmount>();

        public BuildProduce(JsonLiteDB.TableReader db) : base(db)
        {
            // The format is "dataId|itemId,amount"; only the single pair after the first '|' goes
            // into products.
            dataId = int.Parse(Param.Split('|')[0]);
            var productInfo = Param.Split('|')[1].Split(',');
            var product = new SubItemAmount(int.Parse(productInfo[0]), int.Parse(productInfo[1]));
            products.Add(product);
        }

        public override IEnumerator DoAction()
        {
            // Resolves dataId to its obstacle info and passes that info's ID to
            // ForceAutoProduceDone; the step ends one frame later.
            Client.Ins.SubIsland.ForceAutoProduceDone(Client.Ins.SubIsland.GetObstacleInfo(dataId).ID);

            yield return null;
        }
    }
    
    public class CharacterFadeOut : SubEventActionBase
    {
        private int heroId;
        public CharacterFadeOut(JsonLiteDB.TableReader db)
            : base(db)
        {
            heroId = int.Parse(Param);
        }
        public override IEnumerator DoAction()
        {
            // Fades out from wherever the character is, over 3, with no repositioning.
            yield return CharacterFade(heroId, FadeType.FadeOut, 3);
        }
    }
    
    public class CharacterMoveFadeOut : SubEventActionBase
    {
        private Vector3Int pTo;
        private int heroId;
        public CharacterMoveFadeOut(JsonLiteDB.TableReader db)
            : base(db)
        {
            // The format is "heroId|x,y". There is no CharacterInit here, so the move starts from
            // the character's current position.
            var pList = Param.Split('|');
            heroId = int.Parse(pList[0]);
            var strTo = pList[1];
            var toVecStr = strTo.Split(',');
            pTo = new Vector3Int(int.Parse(toVecStr[0]), int.Parse(toVecStr[1]), 0);
        }
        public override IEnumerator DoAction()
        {
            yield return CharacterMove(heroId, pTo);

            yield return CharacterFade(heroId, FadeType.FadeOut, 3);
        }
    }
    
    public class CharacterMove : SubEventActionBase
    {
        private Vector3Int pTo;
        private int heroId;
        public CharacterMove(JsonLiteDB.TableReader db)
            : base(db)
        {
            // Same "heroId|x,y" format as CharacterMoveFadeOut, but without the fade.
            var pList = Param.Split('|');
            heroId = int.Parse(pList[0]);
            var strTo = pList[1];
            var toVecStr = strTo.Split(',');
            pTo = new Vector3Int(int.Parse(toVecStr[0]), int.Parse(toVecStr[1]), 0);
        }
        public override IEnumerator DoAction()
        {
            yield return CharacterMove(heroId, pTo);
        }
    }
    
    public class ItemDisappear : SubEventActionBase
    {
        private int itemId;
        public ItemDisappear(JsonLiteDB.TableReader db)
            : base(db)
        {
            itemId = int.Parse(Param);
        }
        public override IEnumerator DoAction()
        {
            // Scans every SubTaskProp found in the scene and fades only the first one whose itemId
            // matches to alpha 0 over 3; later matches are left alone. The object is only made
            // transparent here, not destroyed, and with no match the step ends at once.
            foreach (var item in Object.FindObjectsOfType<SubTaskProp>())
            {
                if (item.itemId == itemId)
                {
                    var color = item.icon.color;
                    var tween = item.icon.DOColor(new Color(color.r, color.g, color.b, 0), 3);
                    yield return tween.WaitForCompletion();
                    break;
                }
            }
        }
    }

    public class ArrowAppear : SubEventActionBase
    { 
        private Vector3Int cellPos;
        /// <summary>
        /// showTime selects the case. A negative value removes the arrow registered at the cell.
        /// Zero shows an arrow and registers it under the cell so a later negative call can remove
        /// it. A positive value is passed to Show as is. Param "x,y" keeps the default of 5;
        /// "x,y|time" overrides it.
        /// </summary>
        private int showTime = 5;

        public ArrowAppear(JsonLiteDB.TableReader db)
            : base(db)
        {
            var paramList = Param.Split('|');
            var posStr = paramList[0].Split(',');

            if (paramList.Length > 1)
            {
                showTime = int.Parse(paramList[1]);
            }

            cellPos = new Vector3Int(int.Parse(posStr[0]), int.Parse(posStr[1]), 0);
        }
        public override IEnumerator DoAction()
        {
            if (showTime < 0)
            {
                Client.Ins.SubIsland.DestroyShowingArrow(cellPos);
            }
            else
            {
                // The arrow is placed 0.375 world units above the cell's world position, the same
                // offset CameraMoveShowImg uses.
                var arrow = Game.ArrowTips.Show(Client.Ins.SubIsland.CellToWorld(cellPos) + new Vector3(0, 0.375f, 0), 2, showTime);
                if (showTime == 0)
                {
                    Client.Ins.SubIsland.AddShowingArrow(cellPos, arrow);
                }
            }

            yield return null;
        }
    }
    
    public class NpcPlayAni : SubEventActionBase
    {
        private NpcAniState targetState;
        private int NpcId;
        public NpcPlayAni(JsonLiteDB.TableReader db)
            : base(db)
        {
            var paramList = Param.Split(',');
            NpcId = int.Parse(paramList[0]);
            targetState = (NpcAniState)int.Parse(paramList[1]);
        }

        public override IEnumerator DoAction()
        {
            // A null result means no NPC with this id; the error is logged and the step ends
            // without waiting.
            var npc = Client.Ins.SubIsland.SubNpcMgr[NpcId];
            if (npc == null)
            {
                Debug.LogError("没找到npc：" + NpcId);
                yield break;
            }
            
            var state = npc.npcBehavior.State;
            
            // Forces idle first and waits for it, so the target animation always starts from idle.
            state.EnterState(NpcAniState.idle);
            yield return new WaitUntil(() => state.currentState == NpcAniState.idle);
            
            state.EnterState(targetState);
            // The step counts as finished when the state machine is back in idle and its last
            // state was the target. It therefore waits until the target state hands control back
            // to idle.
            yield return new WaitUntil(() => state.currentState == NpcAniState.idle && state.lastState == targetState);
        }
    }
    
    public class NpcPlayAniNotWait : SubEventActionBase
    {
        private NpcAniState targetState;
        private int NpcId;
        public NpcPlayAniNotWait(JsonLiteDB.TableReader db)
            : base(db)
        {
            var paramList = Param.Split(',');
            NpcId = int.Parse(paramList[0]);
            targetState = (NpcAniState)int.Parse(paramList[1]);
        }

        public override IEnumerator DoAction()
        {
            var npc = Client.Ins.SubIsland.SubNpcMgr[NpcId];
            if (npc == null)
            {
                Debug.LogError("没找到npc：" + NpcId);
                yield break;
            }
            
            var state = npc.npcBehavior.State;
            
            state.EnterState(NpcAniState.idle);
            yield return new WaitUntil(() => state.currentState == NpcAniState.idle);
            
            // Unlike NpcPlayAni, the step ends right after entering the target state, so the
            // animation keeps playing while the next step runs.
            state.EnterState(targetState);
        }
    }
    
    public class CameraMoveShowImg : SubEventActionBase
    {
        private Vector3Int pos;
        private int spriteId;
        private int showTime;

        public CameraMoveShowImg
            (JsonLiteDB.TableReader db) : base(db)
        {
            // The format is "x,y|spriteId|showTime"; all three fields are required.
            var paramList = Param.Split('|');
            pos = GALTAVIOUtil.ParsePosInt(paramList[0]);
            spriteId = int.Parse(paramList[1]);
            showTime = int.Parse(paramList[2]);
        }
        
        public override IEnumerator DoAction()
        {
            var dest = Client.Ins.SubIsland.CellToWorld(pos) + new Vector3(0, 0.375f, 0);
            // This mirrors ArrowAppear. A showTime of 0 keeps the sprite, registered by cell,
            // until a later negative call destroys it. A positive showTime destroys it through
            // Delay. A negative showTime creates nothing and removes the registered sprite. The
            // camera moves in every case.
            if (showTime >= 0)
            {
                var img = new GameObject();
                var sp = img.AddComponent<SpriteRenderer>();
                sp.sprite = Utility.Ins.GetSpriteFromID(spriteId);
                // Drawn on the "Cloud" sorting layer with a very high order, so it sorts above
                // other renderers on that layer.
                sp.sortingLayerID = SortingLayer.NameToID("Cloud");
                sp.sortingOrder = 999999;
                img.transform.position = dest;

                if (showTime == 0)
                {
                    Client.Ins.SubIsland.AddShowingItem(pos, img);
                }
                else
                {
                    Utility.Ins.Delay(() =>
                    {
                        Object.Destroy(img);
                    }, showTime);
                }
            }
            else
            {
                Client.Ins.SubIsland.DestroyShowingItem(pos);
            }

            var moveDone = false;
            // The null-conditional skips the move when no camera instance exists; moveDone then
            // stays false.
            global::SubIslandCamera.Ins?.Move2Position(dest, 2, () =>
            {
                moveDone = true;
            });

            yield return new WaitUntil(() => moveDone);
        }
    }
    
    public class GetItem : SubEventActionBase
    {
        private List<SubItemAmount> itemList = new List<SubItemAmount>();
        private bool showDialog = true;

        public GetItem(JsonLiteDB.TableReader db)
            : base(db)
        {
            // The format is "id,amount|id,amount&flag". For example, "3,10|4,1&0" gives item 3 ×10
            // and item 4 ×1 with no dialog. When "&flag" is absent, the dialog is shown.
            var dataStrArr = Param.Split('&');
            if (dataStrArr.Length > 1)
            {
                showDialog = int.Parse(dataStrArr[1]) != 0;
            }

            var paramList = dataStrArr[0].Split('|');

            foreach (var itemParamStr in paramList)
            {
                var itemStr = itemParamStr.Split(',');
                itemList.Add(new SubItemAmount(int.Parse(itemStr[0]), int.Parse(itemStr[1])));
            }
        }
        public override IEnumerator DoAction()
        {
            if (showDialog)
            {
                GetItemDialog.Show(itemList);
                // Waits for the dialog to appear and then to close, so the items are added only
                // after the player dismisses it.
                yield return new WaitUntil(() => SingleUiBehaviour<GetItemDialog>.Ins != null);
                yield return new WaitUntil(() => SingleUiBehaviour<GetItemDialog>.Ins == null);
            }
            
            foreach (var item in itemList)
            {
                // Items are added even when no dialog was shown, once per entry in itemList.
                Client.Ins.SubBag.AddItem(item.ItemId, item.Amount);
            }

            yield return null;
        }
    }

    public class CameraShake : SubEventActionBase
    {
        public CameraShake(JsonLiteDB.TableReader db)
            : base(db)
        {
        }

        public override IEnumerator DoAction()
        {
            var done = false;
            // Takes no parameters; the step ends when Shake invokes its completion callback.
            SubIslandCamera.Ins.Shake(() =>
            {
                done = true;
            });
            yield return new WaitUntil(() => done);
        }
    }

    public class PassZipLine : SubEventActionBase
    {
        private int zipLineIndex;

        public PassZipLine(JsonLiteDB.TableReader db) : base(db)
        {
            zipLineIndex = int.Parse(Param);
        }

        public override IEnumerator DoAction()
        {
            var done = false;
            // The step lasts until HeroPassZipline reports completion through the callback.
            Client.Ins.SubIsland.HeroPassZipline(zipLineIndex, () => done = true);
            yield return new WaitUntil(() => done);
        }
    }

    public class BreakStone : SubEventActionBase
    {
        private Vector3Int targetPos;

        public BreakStone(JsonLiteDB.TableReader db) : base(db)
        {
            targetPos = GALTAVIOUtil.ParsePosInt(Param);
        }

        public override IEnumerator DoAction()
        {
            var destroyPos = Vector3.zero;
            // The cell is converted to its obstacle id. When no active obstacle occupies the cell,
            // nothing is cleared or spawned, but the one-second wait still runs.
            var info = Client.Ins.SubIsland.GetActiveObstacleInfo(GALTAVIOUtil.Vector3IntToId(targetPos));
            if (info != null)
            {
                destroyPos = info.worldCenterPos;
                Client.Ins.SubIsland.ClearCell(info.ID);
                // The effect prefab is instantiated at the obstacle's world centre after the cell
                // is cleared; it is not destroyed here.
                var ps = GALTAVIOUtil.Load<GameObject>("CrushStone", ".prefab");
                Object.Instantiate(ps).transform.position = destroyPos;
            }

            yield return new WaitForSeconds(1);
        }
    }

    public class UnlockMapArea : SubEventActionBase
    {
        private int areaId;

        public UnlockMapArea(JsonLiteDB.TableReader db) : base(db)
        {
            areaId = int.Parse(Param);
        }

        public override IEnumerator DoAction()
        {
            // Overwrites any earlier value, so only the most recently unlocked area id is kept.
            Client.Ins.SubIsland.UnlockedAreaId = areaId;
            yield return null;
        }
    }

    public class CharacterFaceTo : SubEventActionBase
    {
        private Vector3Int paramPos;
        private int heroId;

        public CharacterFaceTo(JsonLiteDB.TableReader db) : base(db)
        {
            var paramList = Param.Split('|');
            heroId = int.Parse(paramList[0]);
            paramPos = GALTAVIOUtil.ParsePosInt(paramList[1]);
        }

        public override IEnumerator DoAction()
        {
            var obInfo =
                Client.Ins.SubIsland.GetActiveObstacleInfo(GALTAVIOUtil.Vector3IntToId(paramPos));
            // Aims at the centre of an active obstacle on that cell when there is one, and
            // otherwise at the cell's world position.
            var pos = obInfo != null
                ? obInfo.worldCenterPos
                : Client.Ins.SubIsland.CellToWorld(paramPos);

            Tween tween;
            Transform tf;
            Vector3 v;

            // For the hero, the direction is measured from the Hero singleton's transform, but the
            // heroModel transform is what rotates. z is zeroed so only the planar offset matters.
            if (characterIsHero(heroId))
            {
                v = pos - Singleton<Hero>.Ins.transform.position;
                v.z = 0;
                tf = Client.Ins.SubIsland.heroModel.transform;
            }
            else
            {
                v = pos - Client.Ins.SubIsland.SubNpcMgr[heroId].transform.position;
                v.z = 0;
                tf = Client.Ins.SubIsland.SubNpcMgr[heroId].Model.transform;
            }

            // When the target coincides with the character's position, no rotation is attempted
            // and the step ends at once.
            if (v != Vector3.zero)
            {
                // The rotation looks along v with Vector3.back as up. Zeroing the x and z
                // components leaves a turn about the Y axis only, which is then tweened over 0.2.
                var q = Quaternion.LookRotation(v, Vector3.back);
                var newRot = new Quaternion(0, q.y, 0, q.w);
                tween = tf.DORotateQuaternion(newRot, 0.2f);
                yield return tween.WaitForCompletion();
            }
        }
    }

    public class ArrowShowOnUI : SubEventActionBase
    {
        private string path;
        private int time;

        public ArrowShowOnUI(JsonLiteDB.TableReader db) : base(db)
        {
            var paramList = Param.Split('|');
            // The format is "path|time". GameObject.Find looks the path up in the scene hierarchy.
            // If nothing is found, the arrow is skipped; a transform that is not a RectTransform
            // is passed as null.
            path = paramList[0];
            time = int.Parse(paramList[1]);
        }

        public override IEnumerator DoAction()
        {
            var go = GameObject.Find(path);
            if (go != null)
            {
                ArrowTips_UGUI.Show_UGUI(go.transform as RectTransform, 2, time, true);
            }
            yield return null;
        }
    }

    public class DestroyBuild : SubEventActionBase
    {
        private string infoId;

        public DestroyBuild(JsonLiteDB.TableReader db) : base(db)
        {
            // The cell from Param is converted once to the string id used by GetObstacleBase and
            // ClearCell.
            infoId = GALTAVIOUtil.Vector3IntToId(GALTAVIOUtil.ParsePosInt(Param));
        }

        public override IEnumerator DoAction()
        {
            var done = false;
            var build = Client.Ins.SubIsland.GetObstacleBase(infoId);
            if (build == null)
            {
                // With no building on that cell, the step ends immediately.
                yield break;
            }

            // The sprite fades out over 1 and only then is the cell cleared; done is set by
            // ClearCell's callback, so the step waits for both.
            var tween = build.SRenderer.DOFade(0, 1.0f);
            tween.onComplete = () =>
            {
                Client.Ins.SubIsland.ClearCell(infoId, () =>
                {
                    done = true;
                });
            };

            yield return new WaitUntil(() => done);
        }
    }
    
    public class ShowSatisfyBubble : SubEventActionBase
    {
        private int NpcId;

        public ShowSatisfyBubble(JsonLiteDB.TableReader db) : base(db)
        {
            NpcId = int.Parse(Param);
        }

        public override IEnumerator DoAction()
        {
            var npc = Client.Ins.SubIsland.SubNpcMgr[NpcId];
            if (npc != null)
            {
                // Ends after one frame whether or not the NPC exists.
                npc.ShowBubble(SubNpcBubbleType.satisfy);
            }

            yield return null;
        }
    }
}
