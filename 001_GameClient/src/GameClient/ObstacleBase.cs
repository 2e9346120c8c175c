/*
 * The scene component for one obstacle on the sub island. It stores only an ID and fetches its
 * ObstacleInfo from the island each time _info is read. Init must run first: it registers the
 * component in ObstacleBaseDic, parses the extra parameters, sets sorting order and subscribes to
 * ObstacleCheckState, which OnDestroy removes again. CheckState turns the cell's state into
 * visibility and alpha. UseProp routes a bag item, by its id, to fire or to the UseStone and
 * UseSnowBall hooks that subclasses override. Break drops rewards, advances tasks and stories,
 * clears the cell and notifies neighbouring cells.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using NaughtyAttributes;
using UI;
using System;
using XPlugin.Data.Json;
using Util;
using XPlugin.Update;

namespace GameClient {
    public class ObstacleBase : MonoBehaviour {
        /// <summary>
        /// This stays empty until Init, so reading _info before Init looks up an empty ID.
        /// </summary>
        private string _id = "";
        [Header("[地图编辑]解锁区域")]
        public int UnlockAreaID;
        [Header("[地图编辑]额外参数")]
        public string extraParam;
        [Header("[地图编辑]不可重生")]
        public bool cannotRespawn;
        
        public SpriteRenderer SRenderer;
        public Transform FeetTr;
        Sequence fade;
        
        public bool IsOnFloor = false;
        
        GameObject _buildBubble;

        public GameObject Fx;

        public EventTrigger eventTrigger;
        public bool isOnFire;

        private Sequence clickBuildAnimation;

        /// <summary>
        /// This is not cached. Each read asks the island again, so it always reflects the island's
        /// current record for _id.
        /// </summary>
        public ObstacleInfo _info {
            get {
                return Client.Ins.SubIsland.GetObstacleInfo(_id);
            }
        }
        /// <summary>
        /// This is invoked as the last step of Init. ObstacleFakeSprite adds to it in Awake.
        /// </summary>
        public Action initEndAction = null;

        private JObject _exParam;
        /// <summary>
        /// _id must be set before _info is used. _exParam must be parsed before InitSortingOrder,
        /// which reads FeetPos from it.
        /// </summary>
        public virtual void Init(ObstacleInfo info) {
            _id = info.ID;
            Client.Ins.SubIsland.ObstacleBaseDic[_info.ID] = this;
            _exParam = JObject.OptParse(_info.extraParam);
            InitSortingOrder();
            // Subclasses react by overriding OnBreakEvent. The subscription ends in OnDestroy.
            SubIslandModule.ObstacleCheckState.Register(OnBreakEvent);
            initEndAction?.Invoke();
        }

        public void CheckState() {
            ObstacleState state = Client.Ins.SubIsland.mapAreaTable.GetCellData(_info.tilePos)
                    .currentState;
            switch (state) {
                case ObstacleState.CanCut:
                    // CheckBuildRepair runs only when an inactive obstacle becomes cuttable, not
                    // on every check.
                    if (!gameObject.activeSelf) {
                        Client.Ins.SubIsland.CheckBuildRepair ();
                    }
                    gameObject.SetActive (true);
                    SRenderer.color = new Color (1, 1, 1, 1);
                    break;
                case ObstacleState.WillCanCut:
                    gameObject.SetActive (true);
                    // Half alpha marks an obstacle that is not yet cuttable.
                    SRenderer.color = new Color (1, 1, 1, .5f);
                    break;
                case ObstacleState.Hide:
                    gameObject.SetActive (false);
                    break;
            }
        }

        public virtual void OnClick() {
            Client.Ins.SubIsland.ClickBuild (_id);
        }

        /// <summary>
        /// Start reads _info, so it relies on Init having already set _id.
        /// </summary>
        public virtual void Start() {
            UnlockAreaID = _info.unlockID;
            transform.localEulerAngles = _info.rotation;
        }

        /// <summary>
        /// The feet offset comes from the data's FeetLocalPos unless the extra parameters give a
        /// FeetPos. With FeetTr, the offset is applied locally and the world position is read back,
        /// which respects rotation and scale. Without FeetTr, the offset is simply added to the
        /// world position.
        /// </summary>
        public void InitSortingOrder() {
            Vector3 floorOffset = _info.Data.FeetLocalPos;
            string feetPos = _exParam["FeetPos"].OptString();
            if (!string.IsNullOrEmpty(feetPos))
            {
                floorOffset = GALTAVIOUtil.ParsePos(feetPos);
            }
            Vector3 feetWorldPos;
            if (FeetTr != null)
            {
                FeetTr.localPosition = floorOffset;
                feetWorldPos = FeetTr.position;
            }
            else
            {
                feetWorldPos = transform.position + floorOffset;
            }

            SRenderer.sortingOrder = Client.Ins.SubIsland.CalcSortingOrder(feetWorldPos.y);
            // Floor obstacles ignore the y-based order and always use 2.
            if (IsOnFloor)
            {
                SRenderer.sortingOrder = 2;
            }

            if (Fx != null) {
                // The effect is sorted relative to this renderer, after the renderer's own order
                // has been set.
                Client.Ins.SubIsland.SetFxSortingOrder (Fx,SRenderer);
            }
        }

        public float GetImageHeight() {
            return SRenderer.sprite.bounds.size.y;
        }

        public void fadeStart() {
            // The previous sequence is killed so that two colour loops never run on the same
            // material.
            if (fade != null) {
                fade.Kill (false);
            }
            fade = DOTween.Sequence ()
                          .Append (SRenderer.material.DOColor (new Color (.5f, .5f, .5f, 1f), 0.9f))
                          .Append (SRenderer.material.DOColor (new Color (1f, 1f, 1, 1f), 0.9f));
            // -1 loops forever, alternating grey and white every 0.9 s, until fadeFin kills it.
            fade.SetLoops (-1);
        }

        public void fadeFin() {
            if (fade != null) {
                fade.Kill (false);
                fade = null;
            }
            
            // Killing a tween without completing it can leave the material grey, so white is set
            // explicitly.
            SRenderer.material.color = new Color (1f, 1f, 1, 1f);
        }

        /// <summary>
        /// In loop mode, each cycle waits 1 s and then squashes, stretches and restores the scale
        /// in 0.2 s steps, repeating forever. Otherwise it plays once with no pause, taking 0.6 s.
        /// </summary>
        public void ClickAnimate(bool loop = false) {
            int cycle = loop ? -1 : 1;
            int interval = loop ? 1 : 0;

            if (clickBuildAnimation != null) {
                clickBuildAnimation.Kill(false);
            }
            Transform transform = this.transform;
            
            clickBuildAnimation = DOTween.Sequence()
               .AppendInterval(interval)  // 初始停顿
               .Append(transform.DOScale(new Vector3(1.1f, 0.9f, 1), 0.2f))  // 快速拉伸
               .Append(transform.DOScale(new Vector3(0.9f, 1.1f, 1), 0.2f))  // 快速收缩
               .Append(transform.DOScale(new Vector3(1, 1, 1), 0.2f))      // 回到原始大小
               .SetLoops(cycle, LoopType.Restart);// 不自动反向
        }

        public void StopClickAnimate() {
            Sequence seq = clickBuildAnimation;
            if (seq != null) {
                seq.Kill (false);
            }
        }

        public void UseProp(SubItemData data, Vector3 pos, int propIndex) {
            // Nothing happens if the bag has no entry for the item or its amount is zero or less.
            if(Client.Ins.SubBag[data.Id]==null || Client.Ins.SubBag[data.Id].Amount <= 0) return;
            switch (data.Id) {
                case 105:
                    var claw = _info.Data.BreakCost;
                    // Fire is used only when the pathway check passes, the obstacle has a
                    // BreakCost, and the bag holds enough of that cost.
                    if (Client.Ins.SubIsland.CheckBuildPathway(_info.ID) && claw != null && Client.Ins.SubBag.HasEnoughSubMeterial(new List<SubItemAmount>() {claw})) {
                        Client.Ins.SubIsland.UseFire (propIndex, this._info.ID);
                    }
                    break;
                case 104:
                    // Item 104 leaves spending and OnUseProp to the UseStone override.
                    UseStone (data, pos, propIndex);
                    break;
                case 106:
                    UseSnowBall(data, pos, propIndex);
                    Client.Ins.SubIsland.OnUseProp(propIndex);
                    break;
            }
        }

        /// <summary>
        /// Turns the hero toward the obstacle and plays the attack. After 0.5 s it spawns
        /// "FX/{type}Hit" at pos, for example "FX/StoneHit", and destroys it 0.2 s later.
        /// </summary>
        protected IEnumerator ThrowProp(SubItemData data, string type, Vector3 pos) {
            CalculateHeroRotation();
            Client.Ins.SubIsland.SendFsmEvent(Game.CharacterFSM.Event.Attack);
            yield return new WaitForSeconds(0.5f);
            var fx = InstantiateFx("FX/" + type + "Hit", pos);
            yield return new WaitForSeconds(0.2f);
            Destroy(fx);
        }

        /// <summary>
        /// The fire effect appears at the obstacle's world centre, because no position is passed.
        /// </summary>
        public void Fire(System.Action cb = null) {
            var fire = InstantiateFx("FX/Fire");
            Client.Ins.SubIsland.RefreshMainPropManager();
            StartCoroutine(DoFire(fire, cb));
        }

        /// <summary>
        /// The fire burns for 3 s. Then every particle system's start colour fades from alpha 1 to
        /// 0 over 1 s, and after that second the effect is destroyed and cb runs.
        /// </summary>
        protected virtual IEnumerator DoFire(GameObject fire, System.Action cb) {
            yield return new WaitForSeconds(3f);
            var p = fire.transform.GetComponentsInChildren<ParticleSystem>();
            for (var i = 0; i < p.Length; i++) {
                // The loop-local variable gives each closure its own particle system instead of
                // sharing the loop index.
                var ps = p[i];
                DOVirtual.Float(1f,0f, 1f, res => {
                    var main = ps.main;
                    var col = main.startColor.color;
                    col = new Color(1,1,1,res);
                    // The start colour is reset to white with the tweened alpha, so any original
                    // tint is not kept.
                    main.startColor = new ParticleSystem.MinMaxGradient(col);
                });
            }
            yield return new WaitForSeconds(1);
            Destroy(fire);
            cb?.Invoke();
        }

        public virtual void Break(bool useFire = false) {
            // Sound values other than 2 and 3 fall back to the CutDown clip.
            AudioClip targetSound = AudioManager.Ins.Land2CutDown;
            if (_info.Data.Sound==1)
            {
                targetSound = AudioManager.Ins.Land2CutDown;
            }
            else if (_info.Data.Sound==2)
            {
                targetSound = AudioManager.Ins.Land2CutStone;
            }
            else if (_info.Data.Sound==3)
            {
                targetSound = AudioManager.Ins.Land2CutLeaf;
            }
            // The drop list is copied so that adding fire drops does not change the data's own
            // DropItems list.
            var itemAmounts = new List<SubItemAmount> (_info.Data.DropItems);
            if (useFire) {
                List<SubItemAmount> fireExtraDropList = Client.Ins.SubIsland.GetFireExtraDropList(_info.Data);
                itemAmounts.AddRange (fireExtraDropList);
            }

            Client.Ins.SubIsland.DropItems (itemAmounts, _info.Data.DropCoins, _info.worldCenterPos, targetSound);
            Client.Ins.SubTask.TriggerCurTask (ESubTargetType.Clean, _info.Data.ID, 1);
            Client.Ins.SubIsland.TriggerStory (SubStoryTriggerType.breakObstacle, _info.tilePos);
            Client.Ins.SubIsland.ClearCell (_info.ID);
            // Neighbours are notified only after the cell has been cleared.
            SubIslandModule.ObstacleCheckState.Trigger(_info.GetNeighborPos());
        }

        /// <summary>
        /// These default hooks do nothing. ObstacleShallow overrides them to throw props.
        /// </summary>
        public virtual void UseStone(SubItemData prop, Vector3 pos, int propIndex) {

        }

        public virtual void UseSnowBall(SubItemData prop, Vector3 pos, int propIndex) {

        }

        void CalculateHeroRotation() {
            Client.Ins.SubIsland.HeroModelFaceTo(transform);
        }

        public GameObject InstantiateFx(string path, Vector3? pos = default) {
            // The effect is parented to this obstacle, so it is destroyed along with it.
            var fx = UnityEngine.Object.Instantiate(UResources.Load<GameObject>(path), transform);
            if (fx != null) {
                // A null pos, which is the default, places the effect at the obstacle's world
                // centre.
                fx.transform.position = pos ?? _info.worldCenterPos;
                Client.Ins.SubIsland.SetFxSortingOrder (fx, SRenderer);
            }
            return fx;
        }

        /// <summary>
        /// This is the handler registered in Init for ObstacleCheckState. The base version ignores
        /// the event.
        /// </summary>
        protected virtual void OnBreakEvent(ClientEvent e, params object[] args)
        {
        }

        private void OnDestroy()
        {
            SubIslandModule.ObstacleCheckState.Remove(OnBreakEvent);
        }
        
    }

}
