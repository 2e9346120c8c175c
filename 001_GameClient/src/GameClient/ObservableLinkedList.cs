/*
 * A LinkedList that reports its ObserveType to GALTAVIOUtil.SetAndSaveLocalUploadTime after
 * AddFirst, AddLast, Remove and Clear. Only these value overloads, called through this type,
 * report.
 */
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace GameClient {
    public class ObservableLinkedList<T> : LinkedList<T> {
        ObserveType type = 0;
        public ObservableLinkedList(ObserveType type) : base() {
            this.type = type;
        }

        public new void AddFirst (T t) {
            base.AddFirst (t);
            SetAndSaveLocalUploadTime();
        }

        public new void AddLast (T t) {
            base.AddLast (t);
            SetAndSaveLocalUploadTime();
        }

        public new bool Remove (T t) {
            // The hook runs whether or not the value was found.
            bool result = base.Remove (t);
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
