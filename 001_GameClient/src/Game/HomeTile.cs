/*
 * Drives the tile that leads to the home scene. RefreshState shows the entrance and enables its
 * click collider once the home is unlocked, and unlocks the home itself if the first guide has
 * already ended. ShowArrowTips spawns a pointer arrow or re-aims the existing one. A click that
 * passes the gates saves and uploads game data, plays a sound and starts loading the home scene.
 * Init is the entry point and only calls RefreshState.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using GameClient;
using DG.Tweening;
using XUI;
using UI;

namespace Game
{
    public class HomeTile : MonoBehaviour
    {
        public GameObject obj_GoHome;
        public ArrowTips arrowTips;
        public BoxCollider2D boxCollider;
        
        /// <summary>
        /// Set from outside through isCanGoinHome; while it is false, clicks on the entrance are
        /// ignored entirely.
        /// </summary>
        private bool _isCanGoinHome = true;

        public void Init()
        {
            RefreshState();
        }

        public void RefreshState()
        {
            if (Client.Ins.Home.IsHomeUnlock)
            {
                obj_GoHome.SetActive(true);
                
                // The collider is fetched from the entrance object each time the home is unlocked,
                // so the field ends up pointing at that object's collider.
                boxCollider = obj_GoHome.GetComponent<BoxCollider2D>();
                boxCollider.enabled = true;
            }
            else
            {
                obj_GoHome.SetActive(false);
                //家园入口解锁时机状态容错配置，如果发现原关卡需要引导但由于其他原因未解锁入口则在该处解锁
                if (Client.Ins.Guide.Guide1.IsEnd)
                {
                    Client.Ins.Home.IsHomeUnlock = true;
                    // This recursion happens at most once more, because the flag is now true and
                    // the first branch is taken.
                    RefreshState();
                }
            }
        }

        public void ShowArrowTips()
        {
            if (arrowTips == null)
            {
                // The arrow is created only on the first call; later calls reuse the same object
                // and only refresh its target and position.
                var arrow = Singleton<TipsManager>.Ins.CreateTips("TipsPrefab/ArrowTips", transform);
                arrowTips = arrow.GetComponent<ArrowTips>();
                Debug.Log(arrowTips.transform.localPosition);
                arrowTips.transform.localPosition = new Vector3(transform.localPosition.x - 0.5f, transform.localPosition.y - 2);
                arrowTips.RefreshInfo(transform, 1, 2);
                arrowTips.ResetPos(new Vector3(transform.position.x - 0.25f, transform.position.y - 1, 0));
            }
            else
            {
                arrowTips.RefreshInfo(transform, 1, 2);
                arrowTips.ResetPos(new Vector3(transform.position.x - 0.25f, transform.position.y - 1, 0));
            }
        }

        public void isCanGoinHome(bool isCanGoinHome)
        {
            _isCanGoinHome = isCanGoinHome;
        }

        public void OnBtnGoHomeClick()
        {
            if(!_isCanGoinHome)
                return;
            //引导过程中不可点击回家
            if (Client.Ins.Guide.IsGuiding)
            {
                // While a guide is running, a click passes only if one of these three guides is
                // active; any other guide blocks entry.
                if (!Client.Ins.Guide.Guide1.IsActive &&
                    !Client.Ins.Guide.Guide9.IsActive&&
                    !Client.Ins.Guide.Guide21.IsActive)
                {
                    Debug.Log("引导过程中不能进庄园");
                    return;
                }
            }
            
            boxCollider.enabled = false; //防止双击连续请求场景
            Debug.Log("切换家园");
            arrowTips?.Despawn();
            // The upload time is stamped and the upload check is run before leaving the scene.
            Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Game);
            Client.Ins.CheckUploadData();
            AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.EnterTheManor);
            ModMenu.Ins.BackTo();
            LoadingDialog.OnShow();
            // The completion callback is empty, so nothing here reacts to success or failure, and
            // the collider stays disabled.
            LoadingDialog.Ins.StartLoad("HomeScene", LoadingScene.HomeScene, (isSuccess) =>
            {
            }, 1);
        }
    }
}
