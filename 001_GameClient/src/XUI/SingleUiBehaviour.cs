/*
 * Tracks the last shown instance of each subclass in the static Ins; closing clears it only if
 * that instance is still the current one.
 */
namespace XUI{
    // 适用于单例界面
    public class SingleUiBehaviour<T> : UIBehaviour where T : SingleUiBehaviour<T>{
        public static T Ins{ get; protected set; }

        public override void OnUIShow(params object[] args){
            Ins = this as T;
            base.OnUIShow(args);
        }

        public override void OnUIClose(){
            base.OnUIClose();
            if (Ins == this){
                Ins = null;
            }
        }
    }
}
