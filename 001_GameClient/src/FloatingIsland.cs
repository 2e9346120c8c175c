/*
 * Makes an object bob forever. It moves down by a random 1–3 units over a random 2–4 seconds, then
 * back up to the height it had at Start.
 */
using DG.Tweening;
using UnityEngine;

public class FloatingIsland : MonoBehaviour
{

    private void Start()
    {
        Sequence D_Sequence = DOTween.Sequence();

        var TF_Floating = gameObject.transform; // 目标物体的Transform组件

        float YMove = Random.Range(1f, 3f);
        float time = Random.Range(2f, 4f);

        D_Sequence.Append(TF_Floating.DOMoveY(TF_Floating.position.y - YMove, time));  //下降
        // The target height is read when the sequence is built, so it is the starting height, not
        // the lowered one.
        D_Sequence.Append(TF_Floating.DOMoveY(TF_Floating.position.y , time));     //回原本位置

        D_Sequence.SetLoops(-1);  //设置为无限循环
    }


}
