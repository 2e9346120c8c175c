/*
 * Callback types that receive an RPC request or an RPC response.
 */
namespace XPlugin.RPC
{
    public delegate void OnRPCReq(RPCReq req);

    public delegate void OnRPCResp(RPCResp resp);
}
