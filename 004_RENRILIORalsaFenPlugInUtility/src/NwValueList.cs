using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace RENRILIO.RalsaFen.PlugInUtility {
    /**
     * The values of one attribute. All values in a list have the same type; adding a value of
     * another type throws an ArgumentException.
     */
    public class NwValueList {
        private NwAttr owner;
        private List<NwValue> list = new List<NwValue>();

        public NwValueList() {
        }

        public NwValueList(NwAttr owner) {
            this.owner = owner;
        }

        /** The type the list holds: its first value's, else its owner's (0 when unset). */
        private int listType() {
            if (list.Count > 0) {
                return list[0].valueType();
            }
            return owner == null ? 0 : owner.valueType();
        }

        public void Add(NwValue value) {
            int type = listType();
            if (type != 0 && value.valueType() != type) {
                throw new ArgumentException();
            }
            list.Add(value);
        }

        public int Count {
            get { return list.Count; }
        }

        public NwValue this[int index] {
            get { return list[index]; }
        }

        public NwValue getFirstValue() {
            return list.Count == 0 ? null : list[0];
        }

        public IEnumerator values() {
            return list.GetEnumerator();
        }

        /** Adds the values of another list that this one lacks. */
        public void merge(NwValueList other) {
            if (other == null) {
                return;
            }
            foreach (NwValue value in other.list) {
                if (!list.Contains(value)) {
                    Add(value);
                }
            }
        }

        public int getLength() {
            return list.Count;
        }

        public NwValueList Clone(NwAttr owner) {
            NwValueList copy = new NwValueList(owner);
            foreach (NwValue value in list) {
                copy.list.Add(value.Clone());
            }
            return copy;
        }

        public void appendString(StringBuilder builder) {
            for (int i = 0; i < list.Count; i++) {
                if (i > 0) {
                    builder.Append(", ");
                }
                builder.Append(list[i]);
            }
        }

        public override bool Equals(Object obj) {
            NwValueList other = obj as NwValueList;
            if (other == null || other.list.Count != list.Count) {
                return false;
            }
            for (int i = 0; i < list.Count; i++) {
                if (!list[i].Equals(other.list[i])) {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode() {
            return list.Count;
        }
    }
}
