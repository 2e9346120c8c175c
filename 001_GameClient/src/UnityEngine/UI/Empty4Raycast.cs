/*
 * Clears the mesh on every populate pass, so the masked graphic draws nothing yet still takes
 * raycasts.
 */
using UnityEngine;

namespace UnityEngine.UI{
    // 看不见的组件。只可以作为响应射线的目标。
    public class Empty4Raycast: MaskableGraphic{
        protected Empty4Raycast(){
            useLegacyMeshGeneration = false;
            
        }
        protected override void OnPopulateMesh (VertexHelper toFill){
            toFill.Clear();
        }
        
    }
}
