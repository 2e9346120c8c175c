using UnityEngine;
using UnityEngine.Networking;

namespace XPlugin.Http
{
    /// <summary>
    /// Encapsulation of a network request
    /// </summary>
    class HttpRequest
    {
        /// <summary>
        /// Request details
        /// </summary>
        public UnityWebRequest www;

        /// <summary>
        /// Callback function when the request succeeds/fails
        /// </summary>
        public OnHttpResponse onDone;

        /// <summary>
        /// Request download progress callback function
        /// </summary>
        public OnProgress onProgress;

        /// <summary>
        /// Time the request was added
        /// </summary>
        public float AddTime;
        public float TimeOut;

        /// <summary>
        /// Invoke onDone callback
        /// </summary>
        /// <param name="error">Error message, null if successful</param>
        public void CallOnDone(string error)
        {
            // Either callback may be unset; invoking an unset one does nothing.
            if (onDone != null)
            {
                onDone(error, www);
            }
        }

        /// <summary>
        /// Invoke onProgress callback
        /// </summary>
        public void CallOnProgress()
        {
            if (onProgress != null)
            {
                // www must be assigned before progress is reported.
                onProgress(www.downloadProgress);
            }
        }
    }
}
