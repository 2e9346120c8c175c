/*
 * Unity component that shows a fishing character's render texture in a RawImage and keeps,
 * unserialized, that character's model and fishing state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameClient
{
    public class FishingHero :MonoBehaviour
    {
        public RawImage img;
        public Canvas canvas;
        
        [System.NonSerialized]
        public GameObject model;
        [System.NonSerialized]                  
        public Game.CharacterFishingState state;

        public void Init(RenderTexture texture)
        {
            img.texture = texture;
        }
    }
}
