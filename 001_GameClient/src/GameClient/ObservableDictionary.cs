/*
 * A Dictionary that calls GALTAVIOUtil.SetAndSaveLocalUploadTime with its ObserveType after Add,
 * Remove, Clear and the indexer setter. Because these members hide the base ones with new, they
 * only run when the caller holds an ObservableDictionary reference.
 */
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace GameClient {
    public class ObservableDictionary<TKey, TValue> : Dictionary<TKey, TValue> {
        ObserveType type = 0;

        public ObservableDictionary(ObserveType type) : base() {
            this.type = type;
        }

        public new void Add (TKey key, TValue value) {
            // If the key already exists, base.Add throws before the hook runs.
            base.Add (key, value);
            SetAndSaveLocalUploadTime();
        }

        public new void Remove (TKey key) {
            // The hook runs even when the key was not present.
            base.Remove (key);
            SetAndSaveLocalUploadTime();
        }

        public new  TValue this[TKey key] {
            get {
                return base[key];
            }
            set {
                base[key] =value;
                SetAndSaveLocalUploadTime();
            }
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
