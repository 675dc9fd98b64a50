using System;

namespace RENRILIO.RalsaFen.PlugInUtility {
    /**
     * One typed attribute value: a string, a time, a bool or an int. The type code is an index
     * into NwProtocol.typeNames.
     */
    public class NwValue {
        private int type;
        private Object value;

        public NwValue(String value) : this(NwProtocol.TYPE_STRING, value) {
        }

        public NwValue(DateTime value) : this(NwProtocol.TYPE_TIME, value) {
        }

        public NwValue(bool value) : this(NwProtocol.TYPE_BOOL, value) {
        }

        public NwValue(int value) : this(NwProtocol.TYPE_INT, value) {
        }

        private NwValue(int type, Object value) {
            this.type = type;
            this.value = value;
        }

        public int valueType() {
            return type;
        }

        public String getStringValue() {
            return (String) value;
        }

        public void setStringValue(String value) {
            type = NwProtocol.TYPE_STRING;
            this.value = value;
        }

        public DateTime getDateTimeValue() {
            return (DateTime) value;
        }

        public bool getBoolValue() {
            return (bool) value;
        }

        public NwValue Clone() {
            return new NwValue(type, value);
        }

        public override bool Equals(Object obj) {
            NwValue other = obj as NwValue;
            return other != null && other.type == type && Object.Equals(other.value, value);
        }

        public override int GetHashCode() {
            return value == null ? type : value.GetHashCode();
        }

        /** The plain value, as used for paths and file names. */
        public override String ToString() {
            return value == null ? "" : value.ToString();
        }
    }
}
