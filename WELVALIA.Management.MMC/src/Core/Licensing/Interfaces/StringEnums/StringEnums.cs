using System;
using System.Reflection;

namespace WELVALIA.Core.Licensing.Interfaces.StringEnums
{
    /// <summary>
    /// Extension methods to convert between <see cref="StringValue"/> and <see cref="Enum"/> values.
    /// </summary>
    public static class StringEnums
    {
        /// <summary>
        /// Converts to string value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static String GetStringValue(this Enum value)
        {
            // GetField returns null when the value is not a named member, for example a combined
            // or undefined numeric value, and the chained call then throws.
            var output = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(StringValue), false) as StringValue[];
            // A member without the attribute gives null instead of an exception; only the first
            // attribute is used.
            if (output.Length == 0)
                return null;
            else
                return output[0].Value;
        }

        /// <summary>
        /// Converts to enum.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="stringValue">The string value.</param>
        /// <returns></returns>
        public static T GetEnumFromStringValue<T>(this String stringValue)
        {
            Type type = typeof(T);
            if (!type.IsEnum)
                throw new InvalidOperationException();
            // GetFields also returns the special value__ field, but it carries no StringValue, so
            // it never matches.
            foreach (FieldInfo field in type.GetFields())
            {
                var output = Attribute.GetCustomAttribute(field, typeof(StringValue)) as StringValue;
                // The comparison is ordinal and case-sensitive. When two members share a text, the
                // first one in field order wins.
                if (output != null && output.Value == stringValue)
                {
                    return (T)field.GetValue(null);
                }
            }
            // An unmatched text throws instead of returning a default value, so callers converting
            // backend text must handle ArgumentException.
            throw new ArgumentException("Not found.", "stringValue");
        }
    }

    /// <summary>
    /// Custom attribute that could be placed on a <see cref="Enum"/> value
    /// </summary>
    public class StringValue : System.Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StringValue"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public StringValue(String value)
        {
            this.Value = value;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public String Value { get; private set; }

        /// <summary>
        /// Provide nice string formatting
        /// </summary>
        public override string ToString()
        {
            return Value;
        }
    }


}
