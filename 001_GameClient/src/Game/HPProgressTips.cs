/*
 * Draws a two-layer HP bar with tick lines and a blinking lower layer. RefreshInfo activates and
 * shows the object and writes the two progress values to the upper and lower bars' shader
 * property. It then spreads collectTimes tick lines evenly across LineManager's width and restarts
 * an endless fade on the lower bar. The fade tween is kept in blink so each refresh and OnDestroy
 * can kill it.
 */
using DG.Tweening;
using GameClient;
using UnityEngine;

namespace Game
{
    public class HPProgressTips : SingletonTips
    {
        public SpriteRenderer HPBarUp;
        public SpriteRenderer HPBarDown;
        public Transform LineManager;
        /// <summary>
        /// Endless fade tween on HPBarDown. It is killed before a new one is made so two loops
        /// never drive the same alpha.
        /// </summary>
        Tweener blink;

        public void RefreshInfo(float upValue, float downValue, int collectTimes)
        {
            gameObject.SetActive(true);
            Show();
            SetHpProgress(upValue, downValue);
            SetLinePos(collectTimes);
            SetAnim();
        }

        private void SetHpProgress(float upValue, float downValue)
        {
            MaterialPropertyBlock matBlockUp = new MaterialPropertyBlock();
            HPBarUp.GetPropertyBlock(matBlockUp);
            matBlockUp.SetFloat("_Progress", upValue);
            HPBarUp.SetPropertyBlock(matBlockUp);

            MaterialPropertyBlock matBlockDown = new MaterialPropertyBlock();
            HPBarDown.GetPropertyBlock(matBlockDown);
            matBlockDown.SetFloat("_Progress", downValue);
            HPBarDown.SetPropertyBlock(matBlockDown);
        }

        /// <summary>
        /// Places the first count children at equal gaps, centred on zero. With width 300 and count
        /// 2, x = 300/3*1-150 = -50 and 300/3*2-150 = 50. LineManager needs at least count
        /// children, and children past count keep their previous active state.
        /// </summary>
        private void SetLinePos(int count)
        {
            LineManager.gameObject.SetActive(count > 0);
            float width = LineManager.GetComponent<RectTransform>().rect.width;
            for (int i = 0; i < count; i++)
            {
                LineManager.GetChild(i).gameObject.SetActive(true);
                LineManager.GetChild(i).transform.localPosition = new Vector3(width / (count + 1) * (i + 1) - width / 2, 0, 0);
            }
        }

        private void SetAnim()
        {
            blink?.Kill();
            // Alpha starts at 0, so the yoyo loop swings between 0 and 0.5 every half second.
            HPBarDown.color = new Color(1, 1, 1, 0);
            blink = HPBarDown.DOFade(0.5f, 0.5f).SetLoops(-1, LoopType.Yoyo);
        }

        private void EventRefreshTips(ClientEvent clientEvent, object[] arguments)
        {
            gameObject.SetActive(false);
        }

        public override void Despawn()
        {
            base.Despawn();
        }
        public void OnDestroy()
        {
            blink?.Kill();

            Destroy(gameObject);
        }
    }
}
