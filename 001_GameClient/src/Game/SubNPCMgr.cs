/*
 * Creates, tracks and destroys island NPCs. Each camera in Cameras is tied to an NPC id parsed
 * from its name and holds that NPC's model as its first child. That camera renders into a 512x512
 * texture, which the NPC shows in its UI. CreateNpc instantiates the NPC prefab and builds the
 * texture. It registers both by id, then passes the texture, camera and model to SubNpc.Init.
 * DestroyNpc undoes those steps and notifies the island. LoadNpc rebuilds NPCs from saved info,
 * and Clear destroys all of them.
 */
using GameClient;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Util;
using XPlugin.Data.Json;
using XPlugin.Update;

namespace Game
{
    public class SubNPCMgr : MonoBehaviour
    {
        /// <summary>
        /// Each name is Camera followed by an id: Camera500001 gives 500001. A name that is not a
        /// number after removing Camera makes int.Parse throw, and a repeated id makes
        /// Dictionary.Add throw.
        /// </summary>
        public Camera[] Cameras;

        /// <summary>
        /// Filled once in Awake, keyed by NPC id.
        /// </summary>
        Dictionary<int, Camera> CameraDic = new Dictionary<int, Camera>();

        /// <summary>
        /// Live NPCs keyed by id. CreateNpc adds entries and DestroyNpc removes them.
        /// </summary>
        public Dictionary<int, SubNpc> NpcDic = new Dictionary<int, SubNpc>();

        /// <summary>
        /// Render texture of each live NPC, kept so DestroyNpc can release it.
        /// </summary>
        Dictionary<int, RenderTexture> RtDic = new Dictionary<int, RenderTexture>();

        protected void Awake()
        {
            // Registers as the island's NPC manager, so NPCs created later can reach it through
            // Client.Ins.
            Client.Ins.SubIsland.SubNpcMgr = this;
            foreach (var camera in Cameras)
            {
                int npcID = int.Parse(camera.gameObject.name.Replace("Camera", ""));
                CameraDic.Add(npcID, camera);
                // A model is spawned for every camera up front, so GetModel returns it even before
                // that NPC is created.
                InstantiateNpcModel(npcID, camera.transform);
            }
        }

        /// <summary>
        /// pos有值说明要传送到pos
        /// </summary>
        public SubNpc CreateNpc(int id, Vector3? pos = null)
        {
            // An existing NPC is reused, not duplicated. With a position it is moved there and its
            // saved info refreshed; without one it is returned unchanged.
            if (NpcDic.ContainsKey(id))
            {
                // 已经存在
                if (pos.HasValue)
                {
                    NpcDic[id].transform.position = pos.Value;
                    Client.Ins.SubIsland.RefreshNpcInfo(id);
                }
                return NpcDic[id];
            }
            else
            {
                // The prefab name is Npc followed by the id, for example Npc500001.
                GameObject go = GameObject.Instantiate(Util.GALTAVIOUtil.Load<GameObject>("Npc" + id.ToString()));
                // Without a position, the NPC spawns at the hero's position.
                go.transform.position = pos ?? Singleton<Hero>.Ins.transform.position;
                // 24-bit depth with an 8-bit stencil and no mip generation.
                RenderTexture renderTexture = new RenderTexture(new RenderTextureDescriptor(512, 512, RenderTextureFormat.ARGB32, 24)
                {
                    depthStencilFormat = UnityEngine.Experimental.Rendering.GraphicsFormat.D24_UNorm_S8_UInt,
                    autoGenerateMips = false
                });
                // Falls back to the platform's default format when ARGB32 is not supported.
                if (!SystemInfo.SupportsRenderTextureFormat(renderTexture.format))
                {
                    renderTexture.format = RenderTextureFormat.Default;
                }
                renderTexture.name = "Npc" + id.ToString();
                var npc = go.GetComponent<SubNpc>();
                // Registered before Init and OnCreateNpc run, so the indexer already returns this
                // NPC during those calls.
                NpcDic.Add(id, npc);
                RtDic[id] = renderTexture;
                // GetModel and GetCamera return null for an id that has no camera.
                var model = GetModel(id);
                npc.Init(renderTexture, GetCamera(id), model );
                Client.Ins.SubIsland.OnCreateNpc(npc);
                // Makes the camera render into the texture and turns it on. An id without a camera
                // gets no render target.
                SetRT(id, renderTexture);
                return npc;
            }
        }

        public void DestroyNpc(int id)
        {
            // Ids with no live NPC are ignored.
            var npc = this[id];
            if (npc != null)
            {
                CloseCamera(id);
                Destroy(npc.gameObject);
                NpcDic.Remove(id);
                if (RtDic.TryGetValue(id, out RenderTexture rt))
                {
                    RtDic.Remove(id);
                    var cam = GetCamera(id);
                    // The camera is detached first so it does not keep the released texture as its
                    // target.
                    if (cam != null && cam.targetTexture == rt) cam.targetTexture = null;
                    rt.Release();
                    Destroy(rt);
                }
                // The island is notified last, when the NPC is already gone from NpcDic.
                Client.Ins.SubIsland.OnDestroyNpc(id);
            }
        }

        /// <summary>
        /// 加载上次存档中未销毁的npc
        /// </summary>
        public void LoadNpc()
        {
            // Once the current stage is passed, saved NPCs are discarded instead of rebuilt.
            if (Client.Ins.SubIsland.currentStagePassed)
            {
                Client.Ins.SubIsland.NpcInfoList.Clear();
                return;
            }
            foreach (var npcInfo in Client.Ins.SubIsland.NpcInfoList.Values)
            {
                // With no position, CreateNpc places a new NPC at the hero; InitInfo then moves it
                // to the saved position.
                var npc = CreateNpc(npcInfo.Id);
                npc.InitInfo(npcInfo);
            }
        }

        private void SetRT(int id, RenderTexture rt)
        {
            if (CameraDic.ContainsKey(id))
            {
                CameraDic[id].targetTexture = rt;
                OpenCamera(id);
            }
        }

        /// <summary> 开启带该id号的相机 </summary>
        public void OpenCamera(int id)
        {
            if (CameraDic.ContainsKey(id) && CameraDic[id] != null)
            {
                CameraDic[id].gameObject.SetActive(true);
            }
        }

        /// <summary> 关闭相机(暂定) </summary>
        public void CloseCamera(int id)
        {
            if (CameraDic.ContainsKey(id) && CameraDic[id] != null)
            {
                CameraDic[id].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Null for an id that has no camera.
        /// </summary>
        public Camera GetCamera(int id)
        {
            if (CameraDic.ContainsKey(id)) return CameraDic[id];
            return null;
        }
        public GameObject GetModel(int id)
        {
            if (CameraDic.ContainsKey(id))
            {
                // Relies on the model being the camera's first child, which is where
                // InstantiateNpcModel puts it.
                return CameraDic[id].transform.GetChild(0).gameObject;
            }
            return null;
        }

        /// <summary> 获取带id号的npc </summary>
        public SubNpc this[int id]
        {
            // Returns null instead of throwing when the id has no live NPC.
            get
            {
                NpcDic.TryGetValue(id, out SubNpc npc);
                return npc;
            }
        }

        /// <summary>  播放动画  </summary>
        public void NpcPlayAni(int id, NpcAniState type)
        {
            SubNpc npc = this[id];
            if (npc != null)
            {
                npc.npcBehavior.State.EnterState(type);
            }
        }

        private void InstantiateNpcModel(int npcId, Transform parent)
        {
            // Resources are tried first, then the Materials asset bundle using the .prefab suffix.
            // If both fail, only an error is logged and no model is made.
            GameObject prefab = UResources.Load<GameObject>("NpcModel" + npcId.ToString());

            if (prefab == null)
            {
                prefab = Client.Ins.Update.GetAssetBundleFromDic(BundleType.Materials).LoadAsset<GameObject>("NpcModel" + npcId.ToString() + ".prefab");
            }

            if (prefab != null)
            {
                GameObject model = GameObject.Instantiate(prefab, parent);

                // Per-id local position and scale under the camera. Any id not listed keeps the
                // prefab's own values.
                switch (npcId)
                {
                    case 500001:
                        model.transform.localPosition = new Vector3(0f, -0.61f, 3.13f);
                        model.transform.localScale = new Vector3(20, 20, 20);
                        break;
                    case 500002:
                        model.transform.localPosition = new Vector3(0f, -0.12f, 0.61f);
                        model.transform.localScale = new Vector3(1, 1, 1);
                        break;
                    case 500003:
                        model.transform.localPosition = new Vector3(0f, -1.22f, 6.17f);
                        model.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                        break;
                    case 500004:
                        model.transform.localPosition = new Vector3(0f, -0.0112f, 0.0582f);
                        model.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
                        break;
                    case 500007:
                        model.transform.localPosition = new Vector3(-0.0004f, -0.0024f, 0.016f);
                        model.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                        break;
                    case 500008:
                        model.transform.localPosition = new Vector3(0f, -0.0275f, 0.142f);
                        model.transform.localScale = new Vector3(1, 1, 1);
                        break;
                    case 500009:
                        model.transform.localPosition = new Vector3(0f, -0.00263f, 0.01336f);
                        model.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                        break;
                    case 500010:
                        model.transform.localPosition = new Vector3(0f, -0.517f, 2.815f);
                        model.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
                        break;
                    case 500011:
                        model.transform.localPosition = new Vector3(0f, -0.277f, 1.648f);
                        model.transform.localScale = new Vector3(10, 10, 10);
                        break;
                }
                // Every model is turned 180 degrees about Y, the same facing that
                // SubNpc.InitaILerp sets locally.
                model.transform.eulerAngles = new Vector3(0, 180, 0);
                return;
            }
            else
            {
                Debug.LogError("prefabNull");
                return;
            }
        }

        /// <summary> 销毁所有NPC </summary>
        public void Clear()
        {
            // The keys are copied to a list because DestroyNpc removes entries, and removing them
            // while iterating NpcDic would throw.
            foreach (var i in NpcDic.Keys.ToList())
            {
                DestroyNpc(i);
            }
        }
    }
}
