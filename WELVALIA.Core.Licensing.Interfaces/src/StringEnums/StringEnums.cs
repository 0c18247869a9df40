/*
 * Extension methods that map enum members to and from the text in their StringValue attribute,
 * found by reflection over the enum's fields. GetEnumFromStringValue reverses GetStringValue for
 * members that carry the attribute.
 */
using System;
using System.Reflection;

namespace WELVALIA.Core.Licensing.Interfaces.StringEnums
{
    public static class StringEnums
    {
        /// <summary>
        /// Looks up the field named by value.ToString() and returns the first StringValue text, or
        /// null when the member has no attribute.
        /// </summary>
        public static string GetStringValue(this Enum value)
        {
            // Get the type
            var type = value.GetType();

            // Get fieldinfo for this type
            var fieldInfo = type.GetField(value.ToString());

            // Get the stringvalue attributes
            var attribs = fieldInfo.GetCustomAttributes(
                typeof(StringValue), false) as StringValue[];

            // Return the first if there was a match.
            if (attribs.Length == 0)
                return null;
            else
                return attribs[0].Value;
        }

        public static T GetEnumFromStringValue<T>(this string stringValue)
        {
            Type type = typeof (T);

            if (!type.IsEnum)
            {
                throw new InvalidOperationException();
            }

            // Matching uses string ==, so it is case-sensitive: "Offline" yields
            // ActivationType.Offline, but "offline" throws ArgumentException. The first matching
            // field wins.
            foreach (var field in type.GetFields())
            {
                var attribute = Attribute.GetCustomAttribute(field,
                    typeof (StringValue)) as StringValue;

                if (attribute != null &&
                    attribute.Value == stringValue)
                {
                    return (T) field.GetValue(null);
                }
            }

            throw new ArgumentException("Not found.", "stringValue");
        }
    }

    public class StringValue : Attribute
    {
        public StringValue(string value)
        {
            this.Value = value;
        }

        public string Value { get; private set; }

        public override string ToString()
        {
            return Value;
        }
    }
}
