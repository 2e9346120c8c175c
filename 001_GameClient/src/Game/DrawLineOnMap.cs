/*
 * Draws a blue scene-view gizmo line between the first and second child of every active transform
 * in allLines, so each listed transform needs at least two children.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game {
    public class DrawLineOnMap : MonoBehaviour
    {
        public List<Transform> allLines = new List<Transform>();
        
        private void OnDrawGizmos() {
            foreach (var tr in allLines) {
                if(tr.gameObject.activeSelf){
                    Gizmos.color = Color.blue;
                    Gizmos.DrawLine(tr.GetChild(0).position,tr.GetChild(1).position);
                }
            }
        }
    }
}
