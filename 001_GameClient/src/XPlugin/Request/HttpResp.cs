/*
 * Callback type that receives an HttpResp.
 */
using UnityEngine.Networking;

namespace XPlugin.Request
{
    public delegate void OnHttpResp(HttpResp resp);
}
