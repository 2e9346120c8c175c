/*
 * Keeps a zip line ornament hidden until the cloud on its listening tile is removed; the tile
 * comes from the ListeningPos extra parameter. It listens to the sub-island cloud-removal and
 * map-loaded events and unregisters both when destroyed. A removal on the matching tile shows the
 * zip line. After a map load, its visibility is set from the set of removed clouds.
 */
using System.Collections.Generic;
using GameClient;
using UnityEngine;
using Util;

public class ZipLine : OrnamentBase
{
    private Vector3Int ListeningTilePos;
    public override void Init(OrnamentInfo info)
    {
        base.Init(info);
        this.gameObject.SetActive(false);
        SubIslandModule.RemoveCloud.Register(OnRemoveCloud);
        SubIslandModule.LoadMapDataDone.Register(OnLoadMapDone);
        ListeningTilePos = GALTAVIOUtil.ParsePosInt(ExParam["ListeningPos"].OptString());
    }

    private void OnDestroy()
    {
        SubIslandModule.RemoveCloud.Remove(OnRemoveCloud);
        SubIslandModule.LoadMapDataDone.Remove(OnLoadMapDone);
    }

    private void OnRemoveCloud(ClientEvent e, params object[] args)
    {
        // The handler casts args[0] to Vector3Int, so the event must pass the tile position as its
        // first argument.
        if (!this.gameObject.activeSelf&& (Vector3Int)args[0] == ListeningTilePos)
        {
            this.gameObject.SetActive(true);
        }
    }

    private void OnLoadMapDone(ClientEvent e, params object[] args)
    {
        this.gameObject.SetActive(Client.Ins.SubIsland.HasRemovedCloud.Contains(GALTAVIOUtil.Vector3IntToId(ListeningTilePos)));
    }
    void Update()
    {
        
    }
}
