/*
 * Scrolls a horizontal list so that a chosen entry comes into view. Start looks up the child named
 * Content once. Nevigate then tweens that child's local x according to where the index falls.
 * Indices near the start go to the first position, indices near the end go to the last position,
 * and all others go to a computed offset.
 */
using DG.Tweening;
using UnityEngine;

namespace Game
{
  /// <summary>
  /// Describe:活动小游戏导航栏导航脚本
  /// CreateData:2025/09/28 19:35:15
  /// </summary>
  public class ScrollviewNevigation:Singleton<ScrollviewNevigation>
  {
    //滚动条中需要导航的物体
    private RectTransform content;
    private void Start()
    {
      Init();
    }

    private void Init()
    {
      if (content == null)
      {
        content = gameObject.transform.Find("Content").GetComponent<RectTransform>();
      }
    }

    /// <summary>
    /// 导航到所要的物体
    /// </summary>
    /// <param name="item">所要物体</param>
    /// <param name="needUpIndex">所要物体的排序</param>
    /// <param name="allIndex">总共的数量</param>
    public void Nevigate(RectTransform item,int needUpIndex , int allIndex)
    {
      //info:内容的宽度
      float contentWidth = allIndex * (item.rect.width) + ((float)allIndex - 1) * 10 + 38; 
      //info:第一个物体物体置于中间时的 contentPos.x
      float firstPosX = -741.6005f;
      float nowPosX = content.GetComponent<RectTransform>().localPosition.x;
      // For the first three indices, content moves back only when it has already scrolled left
      // past the first position.
      if (needUpIndex <= 2)
      {
        if (nowPosX < firstPosX)
        {
          content.DOLocalMoveX(firstPosX, .3f);
        }
      }
      else if(needUpIndex>= allIndex - 3)
      {
        // Moves by the full content width less the viewport width, so the last entry ends at the
        // right edge.
        float lastPosX = firstPosX - contentWidth + gameObject.GetComponent<RectTransform>().rect.width - 0;
        content.DOLocalMoveX(lastPosX, .3f);
      }
      else
      {
        int x = needUpIndex - 2;
        // With an item width of 100 and needUpIndex 4, x is 2, so pos is firstPosX-358 and the
        // tween lasts 0.3s.
        float pos = firstPosX - item.rect.width *(x + 1) - x * 10 - 38;
        content.DOLocalMoveX(pos, 0.1f * (x + 1));
      }
    }
  }
}
