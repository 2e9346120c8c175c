/*
 * Animates one cake reward icon. SetScale either tweens the icon in (up to 1.1 and back to 1) or
 * out (a brief 1.1 overshoot, then down to 0), or snaps it straight to scale 1 or 0. FlyAnim moves
 * the icon from a jittered start point along an upward-arcing curve to this object's own position.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	/// <summary>
	/// 单个蛋糕奖励Item
	/// </summary>
	public class CakeRewardItem : MonoBehaviour
	{
		public Image img_Icon;
		public Text TxtNum;
		public Sequence anim_Scale;

		public void SetScale(bool isShow, bool needAnim)
		{
			// The count label is hidden first in every branch; on the animated show path it only
			// comes back when the sequence completes, 0.5 s later.
			TxtNum.gameObject.SetActive(false);
			if (needAnim)
			{
				anim_Scale.Kill();
				anim_Scale = DOTween.Sequence();
				if (isShow)
				{
					anim_Scale.Append(img_Icon.transform.DOScale(1.1f, 0.4f)).Append(img_Icon.transform.DOScale(1f, 0.1f))
						.OnComplete(() =>
						{
							TxtNum.gameObject.SetActive(true);
						});
				}
				else
				{
					anim_Scale.Append(img_Icon.transform.DOScale(1.1f, 0.08f)).Append(img_Icon.transform.DOScale(0, 0.24f))
						.OnComplete(() =>
						{
							TxtNum.gameObject.SetActive(false);
						});
				}
			}
			else
			{
				if (isShow)
				{
					img_Icon.transform.localScale = Vector3.one;
					TxtNum.gameObject.SetActive(true);
				}
				else
				{
					img_Icon.transform.localScale = Vector3.zero;
					TxtNum.gameObject.SetActive(false);
				}
			}
		}

		public void FlyAnim(Vector3 startPos)
		{
			// Picks a random point within 0.5 units of startPos from a polar radius and angle, so
			// repeated flights don't start from one spot.
			float randomR = UnityEngine.Random.Range(0.0f, 0.5f);
			float randomCo = UnityEngine.Random.Range(0.0f, Mathf.Deg2Rad * 360.0f);
			float randomX = (float)(randomR * Math.Cos(randomCo));
			float randomY = (float)(randomR * Math.Sin(randomCo));
			img_Icon.transform.position = startPos + new Vector3(randomX, randomY);

			Vector3 A = img_Icon.transform.position;
			Vector3 C = transform.position;
			// Control point B is 5 units above the midpoint, so the path arcs upward. The 30
			// samples run from t = 1/30 to t = 1, so the last one lands exactly on C.
			Vector3 B = Vector3.Lerp(A, C, 0.5f) + new Vector3(0, 5, 0);
			Vector3[] waypoints = new Vector3[30];
			for (int i = 0; i < waypoints.Length; i++)
			{
				float t = (float)(i + 1) / waypoints.Length;
				waypoints[i] = FX.EffectManager3D.BezierMath2(A, B, C, t);
			}
			img_Icon.transform.DOPath(waypoints, 0.4f, PathType.Linear);
		}
	}
}
