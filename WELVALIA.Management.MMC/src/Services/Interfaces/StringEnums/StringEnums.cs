using System;
using System.Linq;

namespace WELVALIA.Services.Interfaces.StringEnums
{
    /// <summary>
    /// Maps enum members to and from the text in their StringValue attribute by reflection.
    /// </summary>
    public static class StringEnums
    {
        /// <summary>
        /// Will get the string value for a given enums value, this will
        /// only work if you assign the StringValue attribute to
        /// the items in your enum.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetStringValue(this Enum value)
        {
            // Get the type
            Type type = value.GetType();

            // Get fieldinfo for this type
            System.Reflection.FieldInfo fieldInfo = type.GetField(value.ToString());

            // Get the stringvalue attributes
            StringValue[] attribs = fieldInfo.GetCustomAttributes(typeof(StringValue), false) as StringValue[];

            // Members without the attribute return null rather than throwing.
            if (attribs.Length == 0)
                return null;

            // Return the first if there was a match.
            return attribs[0].Value;
        }



        /// <summary>
        /// Will get the enum value from a given string value, 
        /// only works if you assign the StringValue attribute to
        /// the items in your enum.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="stringValue"></param>
        /// <returns></returns>
        public static T GetEnumFromStringValue<T>(this string stringValue)
        {
            // Get the type
            Type type = typeof(T);

            // Get type information for the enum
            if (!type.IsEnum)
                throw new InvalidOperationException();

            // Enumerate the fields, find the one with the right value
            foreach (System.Reflection.FieldInfo field in type.GetFields())
            {
	            // Matching is exact and case-sensitive, and if two members share a value the first
	            // field returned by reflection wins.
	            if (Attribute.GetCustomAttribute(field, typeof (StringValue)) is StringValue attribute)
		            if (attribute.Value == stringValue)
                    	return (T)field.GetValue(null);
            }

            // Oh dear
            throw new ArgumentException("Not found.", nameof(stringValue));
        }
    }

    /// <summary>
    /// Apply this attribute to your string enums
    /// to give them string values.
    /// </summary>
    public class StringValue : Attribute
    {
        /// <summary>
        /// Sets the string value.
        /// </summary>
        /// <param name="value"></param>
        public StringValue(string value) { Value = value; }

        /// <summary>
        /// Gets or sets the string value.
        /// </summary>
        public string Value { get; private set; }

        /// <summary>
        /// Gets the string value.
        /// </summary>
        public override string ToString()
        {
            return Value;
        }
    }
}
