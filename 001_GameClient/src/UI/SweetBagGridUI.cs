/*
 * A bag grid slot holding one SweetBagInfo that can be dragged out through SweetBagDialog.Ins.
 * SetData shows the icon at once and turns on the Sweet or Fail background after delayTime. With
 * immediately set, that background is turned on at once as well. A drag hides the slot and hands
 * the item to the dialog. On pointer up, the dialog's result either clears the slot or restores it
 * at once. _selected marks a slot being dragged; while it is set, hover calls are not sent to the
 * dialog. During guide 25 steps 8 and 10, only one slot index may start a drag.
 */
using DG.Tweening;
using GameClient;
using Google.Protobuf.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UI
{
    public class SweetBagGridUI : MonoBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler, IPointerUpHandler
    {
        public Image Bg;
        public Image Icon;
        public Image ImgFailBG;
        public ParticleSystem ParSuccess;
        public ParticleSystem ParFail;
        private SweetBagInfo _info;
        public int Index { get; set; }

        public Transform pos1;
        public Transform pos2;

        /// <summary>
        /// Seconds between showing the icon and showing its type background.
        /// </summary>
        private const float delayTime = 0.5f;
        
        public SweetBagInfo Info
        {
            get { return _info; }
        }

        public void SetData(SweetBagInfo data, bool immediately = false)
        {
            _info = data;

            Icon.gameObject.SetActive(_info != null);
            // These immediate activations do not cancel the delayed ones scheduled below; those
            // still run after delayTime.
            if (immediately && _info != null)
            {
                if (_info.Data.Type == ESweetItemType.Sweet)
                {
                    Bg.gameObject.SetActive(true);
                }
                if (_info.Data.Type == ESweetItemType.Fail)
                {
                    ImgFailBG.gameObject.SetActive(true);
                }
            }
            

            if (_info != null && _info.Data.Type == ESweetItemType.Sweet)
            {
                // Delay runs the lambda after delayTime seconds, so a Sweet item's background
                // appears about half a second after its icon.
                Singleton<Utility>.Ins.Delay(() =>
                {
                    Bg.gameObject.SetActive(true);
                }, delayTime);
            }
            else
            {
                // A null slot or any other item type hides the background right away.
                Bg.gameObject.SetActive(false);
            }
            if (_info != null && _info.Data.Type == ESweetItemType.Fail)
            {
                Singleton<Utility>.Ins.Delay(() =>
                {
                    ImgFailBG.gameObject.SetActive(true);
                }, delayTime);
            }
            else
            {
                ImgFailBG.gameObject.SetActive(false);
            }
            
            if (_info != null)
            {
                _info.Data.LoadIcon(Icon);
            }
        }

        /// <summary>
        /// Set by an accepted begin drag and cleared on pointer up. While it is true, OnDrag
        /// forwards moves to the dialog and the enter and exit calls are skipped.
        /// </summary>
        private bool _selected;

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (_selected)
            {
                return;
            }
            SweetBagDialog.Ins.OnEnterPanel(this);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (_selected)
            {
                return;
            }
            SweetBagDialog.Ins.OnExitPanel(this);
        }

        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (_info == null)
            {
                return;
            }

            // During guide step 8 only slot 1 can be dragged, and during step 10 only slot 0;
            // every other slot ignores the drag.
            if (Client.Ins.Guide.Guide25.IsStayGuide(8) && Index != 1)
            {
                return;
            }

            if (Client.Ins.Guide.Guide25.IsStayGuide(10) && Index != 0)
            {
                return;
            }

            _selected = true;
            SweetBagDialog.Ins.StartMoveBagItem(eventData, _info);
            // The slot looks empty while the dialog shows the carried item.
            Icon.gameObject.SetActive(false);
            Bg.gameObject.SetActive(false);
            ImgFailBG.gameObject.SetActive(false);

        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!_selected || _info == null)
            {
                return;
            }
            SweetBagDialog.Ins.StayMoveBagItem(eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!_selected || _info == null)
            {
                return;
            }
            _selected = false;
            // On success, SetData(null) empties the slot. On failure, the same info is set again
            // with immediately true, so its background returns without the delay.
            bool isSuccess = SweetBagDialog.Ins.EndMoveBagItem(eventData);
            if (isSuccess)
            {
                SetData(null);
                return;
            }
            SetData(_info, true);
        }

        public void OncePlaySuccess()
        {
            ParSuccess.Play();
        }

        public void OncePlayFail()
        {
            ParFail.Play();
        }


        public void OnEndDrag(PointerEventData eventData)
        {
            
        }

        public void OnPointerClick(PointerEventData eventData)
        {

        }
    }
}
