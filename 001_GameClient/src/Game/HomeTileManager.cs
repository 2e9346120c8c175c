/*
 * A singleton that holds the home tile and initializes it in Start; Update does nothing.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.EventSystems;

namespace Game
{
    public class HomeTileManager : Singleton<HomeTileManager>
    {
        public HomeTile home;

        void Start()
        {
            home.Init();
        }

        void Update()
        {

        }
    }
}
