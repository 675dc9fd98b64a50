using System;
using System.Collections;
using System.Text;

namespace RENRILIO.RalsaFen.PlugInUtility {
    /**
     * Attributes are either simple or complex. Simple attributes are name value
     * pairs representing configuration information about plugins.
     *
     */
    public class NwAttr {

        #region private fields
        private int type;
        private String name;
        private NwValueList valueList;
        #endregion

        /** Default constructor */
        public NwAttr() {
        }

        /**
         * Constructs a new NwAttr object
         *
         * @param p_name attribute's name
         */
        public NwAttr(String name) {
            setName(name);
        }

        /**
         * Constructs a new NwAttr object
         *
         * @param p_name  attribute's name
         * @param p_type  attribute's type
         */
        public NwAttr(String name, int type) {
            setName(name);
            setType(type);
        }

        /**
         * Constructs a new NwAttr object.
         * Sets the type of the attribute based on the type of NwValue.
         *
         * @param p_name  attribute's name
         * @param p_value attribute's value as an NwValue
         */
        public NwAttr(String name, NwValue value) {
            setName(name);
            addValue(value);
            if (value != null) {
                setType(value.valueType());
            }
        }

        /**
         * Adds an attribute value to this NwAttr. If this NwAttr does not
         * contain an NwValueList then one is created and the provided
         * NwValue is put into the list.
         * <p>
         * Note that if the NwValue is not consistent with the current type
         * of the attribute an ArgumentException will be thrown.
         *
         * @param p_value  attribute's value as an NwValue
         * @exception ArgumentException
         */
        public void addValue(NwValue value) {
            if (valueList == null) {
                valueList = new NwValueList(this);
            }
            valueList.Add(value);
        }

        /**
         * Compares an NwAttr object to another NwAttr object.
         * <p>
         * The attributes are considered equal if the name and
         * type are equal and the attribute values are equal.
         *
         * @param p_attr  the NwAttr to compare to
         * @return        true if equal, false if not
         */
        public override bool Equals(Object obj) {
            NwAttr attr = (NwAttr) obj;
            if ((attr == null) ||
                (!name.Equals(attr.getName())) ||
                (type != attr.valueType())) {
                return false;
            }
            NwValueList valList  = getValueList();
            NwValueList attrList = attr.getValueList();
            if (valList == null && attrList == null) {
                return true;
            } else if (valList == null || attrList == null) {
                return false;
            } else {
                return valList.Equals(attrList);
            }
        }
        /**
         * Sets the name of the attribute.
         *
         * @param p_name attribute's name
         */
        public void setName(String name) {
            this.name = name;
        }

        /**
         * Sets the type of the attribute.
         * <p>
         * If there is a list of attribute values then we look at the
         * first value in the list to determine if the type is correct.
         * An ArgumentException is thrown if there is a discrepancy.
         *
         * @param p_type attribute's type
         * @exception ArgumentException
         */
        public void setType(int type) {
            // Only the first value is checked against the type. Setting a type on an empty
            // attribute always succeeds.
            if ((valueList != null) &&
                (valueList.Count > 0) &&
                ((valueList.getFirstValue()).valueType() != type)) {

                throw new ArgumentException();
            }
            this.type = type;
        }

        /**
         * Returns the attribute's name.
         *
         * @return  the attribute's name
         */
        public String getName() {
            return name;
        }

        /**
         * Returns the attribute's type.
         *
         * @return  the attribute's type
         */
        public int valueType() {
            return type;
        }

        /**
         * Returns an enumeration of the attribute values. Null is returned
         * if there are no attribute values.
         *
         * @return  enumeration of attribute values
         */
        public IEnumerator values() {
            if (valueList == null) {
                return null;
            }
            return valueList.values();
        }

        /**
         * Returns the attribute's NwValueList that contains the attribute
         * value. Null is returned if there are no attribute values.
         *
         * @return  the attribute's NwValueList
         */
        public NwValueList getValueList() {
            return valueList;
        }

        /**
         * Adds an NwValueList to the set of values for this attribute.
         * If the attribute already has a set of values then this
         * method will perform a merge.
         *
         * @param p_valueList the NwValueList to add to the set of values
         */
        public void addValueList(NwValueList valueList) {
            // An empty or missing list is replaced by reference, not copied, so later changes to
            // the argument show here.
            if (this.valueList == null || this.valueList.Count == 0) {
                this.valueList = valueList;
            } else {
                this.valueList.merge(valueList);
            }

            // set the type as soon as we see the first new value list
            if (valueList != null && valueList.Count > 0) {
                type = valueList.getFirstValue().valueType();
            }
        }

        /**
         * Sets the attribute's NwValueList that contains the attribute
         * value.
         *
         * @param p_valueList attribute's NwValueList
         */
        private void setValueList(NwValueList valueList) {
            if (valueList != null
                && valueList.getLength() > 0
                && valueList.getFirstValue().valueType() != type) {
                throw new ArgumentException();
            }

            this.valueList = valueList;
        }


        public void setSimple(String name, String value) {
            NwValueList valList = new NwValueList();
            valList.Add(new NwValue(value));
            setName(name);
            // The string type must be set before the list is added so that setType does not check
            // against values.
            setType(NwProtocol.TYPE_STRING);
            addValueList(valList);
        }

        public static NwAttr createSimple(String name, String value) {
            NwAttr newAttr = new NwAttr();
            newAttr.setSimple(name, value);
            return newAttr;
        }

        /**
         * Appends the NwAttr as a String to a StringBuffer. The string
         * version of the attribute will contain the attribute's name, type
         * and associated value.
         *
         * @param p_buffer  the StringBuffer to which all the string
         *                  pieces are to be appended
         */
       public void appendString(StringBuilder builder) {
            // Names that contain a space are quoted so the output can be split back into type,
            // name and value.
            bool needsQuote = name.IndexOf(" ") >= 0;

            // The type is used as an index into typeNames, so an unset or out-of-range type gives
            // the wrong name or throws.
            builder.Append(NwProtocol.typeNames[type]);
            builder.Append(" ");
            if (needsQuote) {
                builder.Append("\"");
            }
            builder.Append(name);
            if (needsQuote) {
                builder.Append("\"");
            }
            if (valueList != null && valueList.Count > 0) {
                builder.Append(" = ");
                valueList.appendString(builder);
            }
        }

        /**
         * Returns an NWAttr as a String. The string
         * version of the attribute will contain the attribute's name, type
         * and associated value.
         *
         * @return  a StringBuffer version of the attribute
         */
        public override String ToString() {
            StringBuilder builder = new StringBuilder(100);
            appendString(builder);
            return builder.ToString();
        }

        /**
         * Creates a clone of the NwAttr object.
         *
         * @return  a clone of the attribute
         */
        public virtual NwAttr Clone() {
            NwAttr newAttr = new NwAttr();
            newAttr.name = name;
            newAttr.type = type;
            if (valueList != null) {
                // The value list is cloned with the new attribute as its owner, so the copy does
                // not share values with the original.
                newAttr.valueList = valueList.Clone(newAttr);
            }
            return newAttr;
        }

        /**
         * Returns the length of the data member value.
         *
         * @return the length of the data member value.
         */
        public int getLength() {
            if (valueList == null) {
                return 0;
            } else {
                return valueList.getLength();
            }
        }

        /// <summary>
        /// The hash comes from the full text form, which covers the type, the name and the values.
        /// Objects that Equals treats as equal then hash the same, as long as their text forms
        /// match.
        /// </summary>
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
    }
}
