/*
 * A List that calls GALTAVIOUtil.SetAndSaveLocalUploadTime with its ObserveType after Add, Remove,
 * Insert, Clear and the indexer setter. Calls through a List<T> reference skip the hook.
 */
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace GameClient {
    public class ObservableList<T> : List<T> {
        ObserveType type = 0;

        public ObservableList(ObserveType type) : base() {
            this.type = type;
        }

        public new void Add (T t) {
            base.Add (t);
            SetAndSaveLocalUploadTime();
        }

        /// <summary>
        /// This hides List.Remove and returns nothing, so callers cannot tell whether an item was
        /// removed. The hook runs either way.
        /// </summary>
        public new void Remove (T t) {
            base.Remove (t);
            SetAndSaveLocalUploadTime();
        }

        public new T this[int index] {
            get {
                return base[index];
            }
            set {
                base[index] = value;
                SetAndSaveLocalUploadTime();
            }
        }

        public new void Clear() {
            base.Clear ();
            SetAndSaveLocalUploadTime();
        }

        public new void Insert (int index, T t) {
            base.Insert (index, t);
            SetAndSaveLocalUploadTime();
        }

        private void SetAndSaveLocalUploadTime()
        {
            GALTAVIOUtil.SetAndSaveLocalUploadTime(type);
        }
    }


}
