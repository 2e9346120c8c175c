/*
 * Proxy for the home data whose GetVo returns the value object of Client.Ins.Home, the client's
 * home model.
 */
using XPlugin.Security;
using XPlugin.Data.Json;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Pathfinding;
using GameClient;
using XPlugin.Request;

namespace GameClient
{
    public class HomeProxy : BaseProxy
    {
        public override BaseVO GetVo()
        {
            return Client.Ins.Home.Vo;
        }
    }
}
