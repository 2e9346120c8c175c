/*
 * Lets a sprite be dragged with pointer events while keeping it fully on screen. Pointer down
 * records the offset between the pointer's world point and the object. Each drag applies that
 * offset and then clamps the position, and pointer up ends the drag.
 */
using UnityEngine;
 using UnityEngine.EventSystems;
 
 public class SpriteDragger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
 {
     private bool isDragging = false;
     private Vector2 originalPosition;
     private Vector2 dragOffset;
     private SpriteRenderer spriteRenderer;
 
     void Start()
     {
         spriteRenderer = GetComponent<SpriteRenderer>();
     }
 
     public void OnPointerDown(PointerEventData eventData)
     {
         isDragging = true;
         originalPosition = transform.position;
         Vector3 downPos = new Vector3(eventData.position.x, eventData.position.y, Camera.main.transform.position.z);
         // Keeping this offset stops the sprite from jumping to center itself under the pointer
         // when a drag starts.
         dragOffset = (Vector2)(Camera.main.ScreenToWorldPoint(downPos) - transform.position);
     }
 
     public void OnDrag(PointerEventData eventData)
     {
         if (isDragging)
         {
             // 计算拖动后的位置
             Vector3 mousePos = new Vector3(eventData.position.x, eventData.position.y, Camera.main.transform.position.z);
             Vector3 targetPosition = Camera.main.ScreenToWorldPoint(mousePos) - (Vector3)dragOffset;
             transform.position = new Vector3(targetPosition.x, targetPosition.y, transform.position.z);
 
             // 限制在屏幕内
             var minScreenBounds = spriteRenderer.bounds.min;
             var maxScreenBounds = spriteRenderer.bounds.max;
             
             
             
             var screenMinPos = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, Camera.main.transform.position.z));
             var screenMaxPos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, Camera.main.transform.position.z));
             // The screen bounds are shrunk by the sprite's half size so the whole sprite stays
             // visible. If the screen spans world x -5 to 5 and extents.x is 1, x is clamped to
             // -4..4.
             float minX = screenMinPos.x + spriteRenderer.bounds.extents.x;
             float maxX = screenMaxPos.x - spriteRenderer.bounds.extents.x;
             float minY = screenMinPos.y + spriteRenderer.bounds.extents.y;
             float maxY = screenMaxPos.y - spriteRenderer.bounds.extents.y;
 
             float clampedX = Mathf.Clamp(transform.position.x, minX, maxX);
             float clampedY = Mathf.Clamp(transform.position.y, minY, maxY);
 
             transform.position = new Vector3(clampedX, clampedY, transform.position.z);
 
 
 
         }
     }
 
     public void OnPointerUp(PointerEventData eventData)
     {
         isDragging = false;
     }
 }
