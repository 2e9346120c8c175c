/*
 * A HashSet that calls GALTAVIOUtil.SetAndSaveLocalUploadTime with its ObserveType after Add,
 * Remove and Clear, as long as the call goes through this type.
 */
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace GameClient {
    public class ObservableHashSet<T> : HashSet<T> {
        ObserveType type = 0;

        public ObservableHashSet(ObserveType type) : base() {
            this.type = type;
        }

        public new bool Add (T t) {
            bool result = base.Add (t);
            // The hook runs even when Add returns false because the element was already in the
            // set.
            SetAndSaveLocalUploadTime();
            return result;
        }

        public new bool Remove (T t) {
            bool result =  base.Remove (t);
            SetAndSaveLocalUploadTime();
            return result;
        }

        public new void Clear() {
            base.Clear ();
            SetAndSaveLocalUploadTime();
        }


        private void SetAndSaveLocalUploadTime()
        {
            GALTAVIOUtil.SetAndSaveLocalUploadTime(type);
        }
    }
}
