using System;
using System.Collections.Generic;
using DG.Tweening;
using Game;
using UnityEngine;
using XPlugin.Update;

namespace FX
{
    /// <summary>
    /// Plays scene (world and world-canvas) effects. An effect is an instance of the prefab at its
    /// UResources path (e.g. "FX/Collection"), put under the given parent (this object when none)
    /// at a world position, or a local one when isLocal is set, and scaled by scale. Instances
    /// are pooled per path: DeSpawn hides one under this object for the next call, and objects
    /// this manager did not make are destroyed. PlayEffect despawns after its time through
    /// AutoDespawn; PlayEffectDontDespawn leaves that to the caller.
    /// </summary>
    public class EffectManager3D : Singleton<EffectManager3D>
    {
        public const string AddHomeExpPath = "FX/EffectAddHomeExp";
        public const string HomeSDAddScorePath = "FX/EffectHomeSDAddScore";
        public const string ArrowPath = "FX/Arrow";

        /// <summary>
        /// How far (local units) the score and experience numbers rise while shown.
        /// </summary>
        private const float NumberRise = 100f;

        private readonly Dictionary<string, Stack<GameObject>> _free = new Dictionary<string, Stack<GameObject>>();
        private readonly Dictionary<GameObject, string> _live = new Dictionary<GameObject, string>();

        public GameObject PlayEffect(string path, Vector3 pos, float scale = 1f, Transform transform = null, float time = 2f, bool isLocal = false)
        {
            var go = Spawn(path, pos, scale, transform, isLocal);
            if (go != null)
            {
                var autoDespawn = go.GetComponent<AutoDespawn>();
                if (autoDespawn == null)
                {
                    autoDespawn = go.AddComponent<AutoDespawn>();
                }
                autoDespawn.Init(time);
            }
            return go;
        }

        public GameObject PlayEffectDontDespawn(string path, Vector3 pos, float scale = 1f, Transform transform = null, bool isLocal = false)
        {
            return Spawn(path, pos, scale, transform, isLocal);
        }

        public void DeSpawn(GameObject go)
        {
            if (go == null)
            {
                return;
            }
            string path;
            if (!_live.TryGetValue(go, out path))
            {
                Destroy(go);
                return;
            }
            _live.Remove(go);
            // A pending AutoDespawn must not fire on the instance once it is reused.
            var autoDespawn = go.GetComponent<AutoDespawn>();
            if (autoDespawn != null)
            {
                autoDespawn.CancelInvoke();
                autoDespawn.OnDespawn = null;
            }
            go.SetActive(false);
            go.transform.SetParent(base.transform, false);
            Stack<GameObject> free;
            if (!_free.TryGetValue(path, out free))
            {
                free = new Stack<GameObject>();
                _free.Add(path, free);
            }
            free.Push(go);
        }

        /// <summary>
        /// "+exp" number (EffectAddHomeExp) that fades in, rises and fades out, then despawns and
        /// calls cb.
        /// </summary>
        public void AddHomeExpEffect(Vector3 pos, int exp, Action cb, Transform parent, bool isLocal = false)
        {
            var go = Spawn(AddHomeExpPath, pos, 1f, parent, isLocal);
            if (go == null)
            {
                cb?.Invoke();
                return;
            }
            var effect = go.GetComponent<EffectAddHomeExp>();
            effect.Init(exp);
            RiseAndFade(go, effect.content, cb);
        }

        /// <summary>
        /// Score number (EffectHomeSDAddScore) coloured by its ShineType, shown like the
        /// experience number.
        /// </summary>
        public void HomeSDAddScore(Vector3 pos, int score, ShineType shineType, Action cb, Transform parent)
        {
            var go = Spawn(HomeSDAddScorePath, pos, 1f, parent, false);
            if (go == null)
            {
                cb?.Invoke();
                return;
            }
            var effect = go.GetComponent<EffectHomeSDAddScore>();
            effect.Init(score, shineType);
            RiseAndFade(go, effect.content, cb);
        }

        /// <summary>
        /// Pointing arrow at a world position, turned angle degrees about z, for time seconds; cb
        /// runs as it is taken away.
        /// </summary>
        public void ArrowEffect(Vector3 pos, float angle, float time, Action cb, Transform parent)
        {
            var go = Spawn(ArrowPath, pos, 1f, parent, false);
            if (go == null)
            {
                cb?.Invoke();
                return;
            }
            go.transform.localEulerAngles = new Vector3(0f, 0f, angle);
            var autoDespawn = go.GetComponent<AutoDespawn>();
            if (autoDespawn == null)
            {
                autoDespawn = go.AddComponent<AutoDespawn>();
            }
            autoDespawn.Init(time, cb);
        }

        /// <summary>
        /// Flies an object along a curve bent upward, from where it is to the target, in duration
        /// seconds, then calls cb. The object itself is moved, not a copy.
        /// </summary>
        public void ItemBezierFly(GameObject go, Vector3 target, float duration, Action cb)
        {
            var start = go.transform.position;
            var bend = (start + target) / 2f + Vector3.up * (Vector3.Distance(start, target) / 2f);
            var points = new Vector3[10];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = BezierMath2(start, bend, target, (i + 1) / (float)points.Length);
            }
            go.transform.DOPath(points, duration, PathType.Linear).OnComplete(() => cb?.Invoke());
        }

        /// <summary>
        /// Point at t (0..1) of the quadratic Bezier curve from p0 through control p1 to p2.
        /// </summary>
        public static Vector3 BezierMath2(Vector3 p0, Vector3 p1, Vector3 p2, float t)
        {
            return (1 - t) * (1 - t) * p0 + 2 * (1 - t) * t * p1 + t * t * p2;
        }

        private GameObject Spawn(string path, Vector3 pos, float scale, Transform parent, bool isLocal)
        {
            if (parent == null)
            {
                parent = base.transform;
            }
            GameObject go = null;
            Stack<GameObject> free;
            if (_free.TryGetValue(path, out free))
            {
                // Kept instances destroyed with a former parent are skipped.
                while (free.Count > 0 && go == null)
                {
                    go = free.Pop();
                }
            }
            if (go == null)
            {
                var prefab = UResources.Load<GameObject>(path);
                if (prefab == null)
                {
                    Debug.LogError("EffectManager3D: no effect at " + path);
                    return null;
                }
                go = Instantiate(prefab, parent);
            }
            else
            {
                go.transform.SetParent(parent, false);
            }
            if (isLocal)
            {
                go.transform.localPosition = pos;
            }
            else
            {
                go.transform.position = pos;
            }
            go.transform.localScale = Vector3.one * scale;
            go.SetActive(true);
            _live[go] = path;
            return go;
        }

        private void RiseAndFade(GameObject go, CanvasGroup content, Action cb)
        {
            var seq = DOTween.Sequence();
            if (content != null)
            {
                content.alpha = 0f;
                seq.Append(content.DOFade(1f, 0.3f));
            }
            seq.Join(go.transform.DOLocalMoveY(go.transform.localPosition.y + NumberRise, 1f));
            if (content != null)
            {
                seq.Append(content.DOFade(0f, 0.3f));
            }
            seq.OnComplete(() =>
            {
                DeSpawn(go);
                cb?.Invoke();
            });
        }
    }
}
