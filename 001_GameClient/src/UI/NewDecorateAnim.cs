/*
 * Relays OnAnimFallGround and OnAnimEnd to GetNewDecorateDialog.Ins, which stops the trails and
 * clears its busy flag.
 */
using UnityEngine;

namespace UI
{
    public class NewDecorateAnim : MonoBehaviour
    {
        public void OnAnimFallGround()
        {
            GetNewDecorateDialog.Ins.GiftAnimFallGround();
        }

        public void OnAnimEnd()
        {
            GetNewDecorateDialog.Ins.GiftAnimEnd();
        }
    }
}
