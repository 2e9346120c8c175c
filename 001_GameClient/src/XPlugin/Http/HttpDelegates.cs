/*
 * Callback types for an HTTP result, given as error text plus the UnityWebRequest, and for its
 * float progress.
 */
using UnityEngine.Networking;

namespace XPlugin.Http
{
    public delegate void OnHttpResponse(string error, UnityWebRequest www);

    public delegate void OnProgress(float progress);
}
