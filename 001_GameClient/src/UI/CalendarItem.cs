/*******活动dialog********/
using Coffee.UIExtensions;
using GameClient;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// One calendar row: seven day cells in ImgEveryday are painted as an arrow-shaped bar from a
    /// start cell to an end cell, in the colour set chosen by itemdata.ItemColor, with a name label
    /// centred over the bar.
    /// </summary>
    public class CalendarItem : MonoBehaviour
    {
        /// <summary>
        /// 七张图片条表示的七天
        /// </summary>
        public Image[] ImgEveryday;
        /// <summary>
        /// 名字位置
        /// </summary>
        public RectTransform TransName;
        /// <summary>
        /// 预制体添加
        /// </summary>
        private CalendarPrefab calendarPrefab;
        /// <summary>
        /// 是不是长期活动
        /// </summary>
        public bool IsLongTerm;
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndTime;
        /// <summary>
        /// 数据
        /// </summary>
        private CalendarItemData itemdata;

        /// <summary>
        /// 箭头颜色
        /// </summary>
        private CalendarItemArrow arrowColor;
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="calendar"></param>
        /// <param name="itemData"></param>
        public void Init(CalendarPrefab calendar, CalendarItemData itemData)
        {
            // Every cell is hidden first, so only the span painted by a later SetLongTermActivity
            // or SetDurationActivity call shows.
            foreach (var img in ImgEveryday)
            {
                img.gameObject.SetActive(false);
            }
            this.calendarPrefab = calendar;
            this.itemdata = itemData;
            arrowColor = calendarPrefab.ItemArrowDict[itemdata.ItemColor];
        }
        /// <summary>
        /// 设置0号位开始的长时间活动
        /// </summary>
        public void SetLongTermActivity()
        {
            IsLongTerm = true;
            // Fills the whole week: the left cap goes at 0, middle cells at 1 to 5, and the
            // not-ended arrow at 6. ImgEveryday therefore needs at least seven entries.
            int startIndex = 0;
            int endIndex = 6;
            ImgEveryday[startIndex].gameObject.SetActive(true);
            ImgEveryday[startIndex].sprite = arrowColor.ArrowLeft;
            for (int i = startIndex + 1; i < endIndex; i++)
            {
                ImgEveryday[i].gameObject.SetActive(true);
                ImgEveryday[i].sprite = arrowColor.ArrowMiddle;
            }
            ImgEveryday[endIndex].gameObject.SetActive(true);
            ImgEveryday[endIndex].sprite = arrowColor.ArrowNotEnd;
            CreateName(startIndex, endIndex);
        }
        /// <summary>
        /// 设置一般活动
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        /// <param name="isEnd"></param>
        public void SetDurationActivity(int startIndex, int endIndex, bool isEnd, DateTime endTime)
        {
            IsLongTerm = false;
            EndTime = endTime;
            // Example: start 2, end 4 and isEnd true give the left sprite at 2, the middle sprite
            // at 3 and the right sprite at 4. When start equals end, the single cell keeps the
            // left sprite unless isEnd puts the right sprite over it.
            ImgEveryday[startIndex].gameObject.SetActive(true);
            ImgEveryday[startIndex].sprite = arrowColor.ArrowLeft;
            for (int i = startIndex + 1; i < endIndex; i++)
            {
                ImgEveryday[i].gameObject.SetActive(true);
                ImgEveryday[i].sprite = arrowColor.ArrowMiddle;
            }

            ImgEveryday[endIndex].gameObject.SetActive(true);
            if (isEnd)
            {
                ImgEveryday[endIndex].sprite = arrowColor.ArrowRight;
            }
            else
            {
                if (endIndex > startIndex)
                {
                    ImgEveryday[endIndex].sprite = arrowColor.ArrowNotEnd;
                }
            }
            CreateName(startIndex, endIndex);
        }
        /// <summary>
        /// 创建名字
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        public void CreateName(int startIndex, int endIndex)
        {
            //名字初始化
            for (int i = TransName.childCount - 1; i >= 0; i--)
            {
                // Destroy is deferred to the end of the frame, so the old name objects are still
                // children while the new one is being created.
                Destroy(TransName.GetChild(i).gameObject);
            }
            GameObject ItemName = GameObject.Instantiate(itemdata.ItemNamePrefab, TransName);
            CalendarName CN = ItemName.GetComponent<CalendarName>();
            //名字位置便宜
            float localPosX = (ImgEveryday[startIndex].transform.localPosition.x + ImgEveryday[endIndex].transform.localPosition.x) / 2;
            CN.transform.SetLocalPositionX(localPosX);
            CN.transform.SetLocalPositionY(4f);
            //如果长度为1
            if (endIndex - startIndex <= 0)
            {
                // A one-cell span hides the text and leaves only the icon.
                CN.Txt_Name.gameObject.SetActive(false);
                return;
            }
            //设置长度
            CN.SetLength(endIndex - startIndex + 1);
        }
        /// <summary>
        /// 点击具体的某一天
        /// </summary>
        /// <param name="index"></param>
        public void OnClickItem(int index)
        {
            calendarPrefab.OnClickCalendarItem(itemdata.activityType, index);
        }
    }
    public class CalendarName : MonoBehaviour
    {
        /// <summary>
        /// icon
        /// </summary>
        public RectTransform Icon;
        /// <summary>
        /// 名字
        /// </summary>
        public Text Txt_Name;
        /// <summary>
        /// 布局
        /// </summary>
        public RectTransform Trans_Layout;
        /// <summary>
        /// 3个dot的大小
        /// </summary>
        const float dot3Size = 27;

        private void Start()
        {
            // Start runs after CreateName has already called SetLength, so this rebuild lays out
            // the already-truncated text.
            LayoutRebuilder.ForceRebuildLayoutImmediate(Trans_Layout);
        }
        /// <summary>
        /// 设置长度
        /// </summary>
        /// <param name="gridNum"></param>
        public void SetLength(int gridNum)
        {
            //最大可用长度
            float maxLength = 170 * gridNum - 25 - Icon.rect.width;
            // Truncation assumes an average character width. With gridNum 3 and a 40-wide icon,
            // maxLength is 510 - 25 - 40 = 445. A 20-character name that is 500 wide keeps
            // (int)(20 / 500 * (445 - 27)) = 16 characters, and dot3Size reserves room for the
            // appended dots.
            float txtNameLength = Txt_Name.preferredWidth;
            if (maxLength < txtNameLength)
            {
                int showLength = (int)(Txt_Name.text.Length / txtNameLength * (maxLength - dot3Size));
                string newtext = Txt_Name.text.Substring(0, showLength) + "...";
                Txt_Name.text = newtext;
            }
        }
    }
}
