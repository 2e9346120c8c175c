/*
 * Hands its tips transform to the client's island data on start.
 */
using GameClient;
using UnityEngine;

public class SubIsland : MonoBehaviour
{
    public Transform tips;

    void Start()
    {
        Client.Ins.SubIsland.tips = tips;
    }

  
    void Update()
    {
        
    }
}
