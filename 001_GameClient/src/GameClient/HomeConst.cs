/*
 * Holds string constants used as config keys for the home feature.
 */
using UnityEngine;
using XPlugin.Data.Json;

namespace GameClient
{
    public class HomeConst : MonoBehaviour
    {
        #region Config Key

        public const string Test = "Home.Test";

        #endregion
    }
}
