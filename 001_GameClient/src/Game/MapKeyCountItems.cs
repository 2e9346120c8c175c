/*
 * Shows how many keys the player has against how many a locked map area needs, and lets the player
 * click the key node to start unlocking that area. BindData reads the lock condition for one
 * index, stores the required key count and the area, and writes the "have/need" text; it must run
 * before any refresh, because the refresh handler divides by the stored count and checks the
 * stored area. While the object is enabled, each key-refresh event recomputes the ratio and
 * updates the text, bubble, arrow, collider and progress material. ClickKeyNode raises the
 * area-click event unless certain guide steps are running.
 */
using GameClient;
using TMPro;
using UnityEngine;


namespace Game
{
    public class MapKeyCountItems : MonoBehaviour
    {
        public SpriteRenderer progressNode;
        public TextMeshPro keyAllCountLine;
        public GameObject GuideTipBubble;
        public TextMeshPro GuideTipBubbleText;
        public GameObject GuideTipArrow;
        /// <summary>
        /// Required key total for this area, set by BindData and used as the divisor of the
        /// progress ratio.
        /// </summary>
        private int needKeyCount;

        /// <summary>
        /// Area id taken from the condition's MapID; it selects arrow behaviour, drives the
        /// latest-unlocked camera check and is sent with the click event.
        /// </summary>
        private GridArea _gridArea;
        /// <summary>
        /// Only the text is set here, for example Relic 3 and Keys 5 give "3/5"; the progress
        /// material stays unchanged until the first refresh event arrives.
        /// </summary>
        public void BindData(int index)
        {
            MapLockCondData mapLockCondData;
            Client.Ins.MapLockCond.MapLockCondData.TryGetValue(index, out mapLockCondData);
            needKeyCount = mapLockCondData.Keys;
            _gridArea = (GridArea)mapLockCondData.MapID;
            keyAllCountLine.text = Client.Ins.Player.Relic.ToString() + "/" + mapLockCondData.Keys.ToString();
        }

        private void OnEnable()
        {
            // Registering in OnEnable and removing in OnDisable means a disabled node stops
            // receiving key updates.
            PlayerModule.EventRefreshKeys?.Register(ResumeKeyPro);
        }
        private void OnDisable()
        {
            PlayerModule.EventRefreshKeys?.Remove(ResumeKeyPro);
        }

        public void ResumeKeyPro(ClientEvent clientEvent, object[] args)
        {
            keyAllCountLine.text = Client.Ins.Player.Relic.ToString() + "/" + needKeyCount.ToString();
            // The float cast avoids integer division: 3 of 5 keys gives 0.6 instead of 0.
            float progressValue = (float)Client.Ins.Player.Relic / needKeyCount;
            // Having enough keys clamps the ratio, so 6 of 5 gives 1.2, which is stored as 1 and
            // sent to the shader as full.
            if (progressValue >= 1)
            {
                progressValue = 1;
                keyAllCountLine.transform.GetComponent<TextMeshPro>().color = Color.white;
                GuideTipBubble.SetActive(true);
                GuideTipBubbleText.text = needKeyCount.ToString();
                // With enough keys the collider grows to 3 by 2 and shifts up 0.5; the other
                // branch restores 3 by 1 at zero offset.
                gameObject.GetComponent<BoxCollider2D>().size = new Vector2(3, 2);
                gameObject.GetComponent<BoxCollider2D>().offset = new Vector2(0, 0.5f);
                // Only area values 2 and 3 touch the arrow, hiding it here and showing it in the
                // other branch; other areas leave it as it is.
                switch ((int)this._gridArea)
                {
                    case 2:
                    case 3:
                        GuideTipArrow.SetActive(false);
                        break;
                    default:
                        break;
                }
                //引导相关，需要最新解锁地块才能引导。
                if (Client.Ins.MergeForest.allUnlockArea[Client.Ins.MergeForest.allUnlockArea.Count - 1] == this._gridArea)
                {
                    // The camera moves only when this area is the last entry in the unlocked list,
                    // and the tip lookup uses the area value minus one.
                    Singleton<SmoothFollow>.Ins.MoveToTerrainBuilding(Singleton<MapTopTipManager>.Ins.GetPointMapTip((int)_gridArea - 1), 0.5f);
                }
            }
            else
            {
                // The rich-text tag colours only the owned count red while keys are short.
                keyAllCountLine.text = "<color=red>" + Client.Ins.Player.Relic + "</color>/" + needKeyCount.ToString();
                GuideTipBubble.SetActive(false);
                gameObject.GetComponent<BoxCollider2D>().size = new Vector2(3, 1);
                gameObject.GetComponent<BoxCollider2D>().offset = new Vector2(0, 0);
                switch ((int)this._gridArea)
                {
                    case 2:
                    case 3:
                        GuideTipArrow.SetActive(true);
                        break;
                    default:
                        break;
                }
            }

            //需要指定材质
            var materialProperty = new MaterialPropertyBlock();
            progressNode.GetPropertyBlock(materialProperty);
            // A property block gives this renderer its own "_Progress" value, 0 to 1, without
            // editing the shared material.
            materialProperty.SetFloat("_Progress", progressValue);
            progressNode.SetPropertyBlock(materialProperty);
        }

        /// <summary>
        /// 钥匙点击钥匙，如果能解锁，并播放相关引导
        /// </summary>
        public void ClickKeyNode()
        {
            //是否在引导相关
            if (Client.Ins.Guide.IsGuiding)
            {
                //城堡内引导：全部进度值大于该值如果都<20即非最新的，那么不执行
                if (Client.Ins.Guide.NowGuidingBigStep == 0 && Client.Ins.Guide.NowGuidingSmallStep(0) < 20)
                {
                    // Inside guide big step 0, clicks are ignored until small step 0 reaches 20.
                    return;
                }
                //游荡，无论是什么步骤
                if (Client.Ins.Guide.NowGuidingBigStep == 22)
                {
                    // Big step 22 blocks clicks at every small step.
                    return;
                }
                //剩余的步骤暂时不存在钥匙的交互，不作判断。
            }
            // Sends the stored area followed by the flags true and false.
            MapLockCondModule.ClickAreaMapEvent?.Trigger(new object[] { _gridArea, true, false });
        }
    }
}
