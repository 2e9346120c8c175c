/*
 * Reads Unity's Application.internetReachability into a cached field, then branches on the three
 * cases: no connection, a carrier data connection, or a local area network connection.
 */
using UnityEngine;

namespace GameClient
{
    public class NetworkStatusChecker : Singleton<NetworkStatusChecker>
    {
        private NetworkReachability _netStatus;

        private void Start()
        {
        }

        /// <summary>
        /// Each call overwrites _netStatus, so the field only shows the state read on the most
        /// recent call.
        /// </summary>
        private void CheckNetworkStatus()
        {
            _netStatus = Application.internetReachability;

            switch (_netStatus)
            {
                case NetworkReachability.NotReachable:
                {
                    break;
                }
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                {
                    break;
                }
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                {
                    break;
                }
            }
        }
    }
}
