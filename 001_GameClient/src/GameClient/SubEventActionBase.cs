/*
 * Base class for scripted sub-island event steps. The constructor reads the step's type, parameter
 * string, map and id from a table row. Subclasses parse Param and override DoAction, and the
 * protected coroutines move, fade or place either the hero or an NPC looked up in SubNpcMgr. Each
 * helper picks the hero path or the NPC path from the character id alone.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace GameClient
{
    using XPlugin.Data.JsonLiteDB;
    using TableReader = XPlugin.Data.JsonLiteDB.JsonLiteDB.TableReader;

    public class SubEventActionBase
    {
        public string Param;
        public int ID;
        public int MapID;
        public int type;

        public SubEventActionBase(JsonLiteDB.TableReader db)
        {
            this.Param = db["Step_type_par"].ToString();
            this.type = db["Step_type"].AsInt();
            MapID = db["Map"].AsInt();
            ID = db["ID"].AsInt();
        }

        /// <summary>
        /// The default step does nothing and finishes after one yield.
        /// </summary>
        public virtual IEnumerator DoAction()
        {
            yield return true;
        }

        protected IEnumerator WaitForBool(bool target)
        {
            yield return new WaitUntil(() => target);
        }

        /// <summary>
        /// Only this one id is treated as the hero; every other id is handled as an NPC.
        /// </summary>
        protected bool characterIsHero(int id)
        {
            return id == 899900;
        }
        protected IEnumerator CharacterMove(int heroId, Vector3Int pTo)
        {
            bool arrive = false;
            if (characterIsHero(heroId))
            {
                // The hero is sent only once its state machine is Idle, and the coroutine then
                // waits for the arrival callback.
                yield return new WaitUntil(() => Client.Ins.SubIsland.characterState.fsm.currentState() == Game.CharacterFSM.State.Idle);
                Client.Ins.SubIsland.Move2Position(Client.Ins.SubIsland.GetCellCenterWorld(pTo), () => arrive = true);
                yield return new WaitUntil(() => arrive);
            }
            else
            {
                var target = Client.Ins.SubIsland.SubNpcMgr[heroId];
                // If no NPC has this id, the step ends at once without moving anything.
                if (target != null)
                {
                    target.MoveTo(Client.Ins.SubIsland.GetCellCenterWorld(pTo), () => arrive = true);
                    yield return new WaitUntil(() => arrive);
                }
            }
        }

        protected IEnumerator CharacterFade(int heroId, FadeType type, float duration = 3f)
        {
            if (characterIsHero(heroId))
            {
                // The enum value doubles as the target alpha: FadeOut fades to 0 and FadeIn fades
                // to 1.
                var tween = Singleton<Hero>.Ins.canvasGroup.DOFade((int)type, duration);
                yield return tween.WaitForCompletion();
            }
            else
            {
                var target = Client.Ins.SubIsland.SubNpcMgr[heroId];
                if (target != null)
                {
                    if (type == FadeType.FadeIn)
                        target.Model.transform.eulerAngles = new Vector3(0, 180, 0);
                    yield return target.Fade(type, duration);
                    // A faded-out NPC is destroyed after its fade completes.
                    if (type == FadeType.FadeOut)
                        Client.Ins.SubIsland.SubNpcMgr.DestroyNpc(heroId);
                }
            }
        }

        protected void CharacterInit(int heroId, Vector3Int pos)
        {
            if (characterIsHero(heroId))
            {
                Singleton<Hero>.Ins.canvasGroup.alpha = 0;
                Singleton<Hero>.Ins.transform.position = Client.Ins.SubIsland.CellToWorld(pos);
            }
            else
            {
                var target = Client.Ins.SubIsland.SubNpcMgr[heroId];
                var worldPos = Client.Ins.SubIsland.CellToWorld(pos);
                // An NPC is created fresh at the cell and hidden, so a later fade-in reveals it.
                target = Client.Ins.SubIsland.SubNpcMgr.CreateNpc(heroId, worldPos);

                if (target != null)
                    target.Hide();
            }
        }

        public enum FadeType : int
        {
            FadeOut = 0,
            FadeIn = 1,
        }
    }
}
