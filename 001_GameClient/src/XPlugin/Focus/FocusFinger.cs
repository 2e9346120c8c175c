using UnityEngine;

namespace XPlugin.Focus
{
    /// <summary>
    /// The pointer that marks the focused item (a FocusItem): SetData moves it onto the item and
    /// shows it, and it follows the item while it moves; a null or destroyed item hides it.
    /// </summary>
    public class FocusFinger : Singleton<FocusFinger>
    {
        public Component Target { get; private set; }

        public void SetData(Component item)
        {
            Target = item;
            if (item == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);
            transform.position = item.transform.position;
        }

        private void LateUpdate()
        {
            // Follows the item while it moves; hides when the item is gone.
            if (Target == null)
            {
                gameObject.SetActive(false);
                return;
            }

            transform.position = Target.transform.position;
        }
    }
}
