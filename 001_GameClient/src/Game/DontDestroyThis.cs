/*
 * Keeps its GameObject alive across scene loads; Des destroys that object.
 */
using UnityEngine;

namespace Game
{
    public class DontDestroyThis : MonoBehaviour
    {
        public static DontDestroyThis Instance;
        
        private void Awake()
        {
            // Only the first instance is stored; later ones are not recorded but still persist.
            if (Instance == null)
            {
                Instance = this;
            }
            DontDestroyOnLoad(gameObject);
        }

        public void Des()
        {
            Destroy(this.gameObject);
        }
    }
}
