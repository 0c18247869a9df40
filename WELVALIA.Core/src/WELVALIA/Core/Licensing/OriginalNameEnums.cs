/*
 * Maps enum values to and from the names held in the protobuf OriginalName attribute on their
 * fields, using reflection.
 */
using System;
using System.Reflection;
using Google.Protobuf.Reflection;

namespace WELVALIA.Core.Licensing
{
    public static class OriginalNameEnums
    {
        /// <summary>
        /// Returns null when the field has no such attribute. A value with no named field, such as
        /// an undefined number, leaves GetField with null and throws.
        /// </summary>
        public static string GetOriginalName(this Enum value)
        {
            OriginalNameAttribute[] attribs = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(OriginalNameAttribute), false) as OriginalNameAttribute[];
            if (attribs.Length == 0)
                return null;
            else
                return attribs[0].Name;
        }

        /// <summary>
        /// Returns the first member whose attribute name equals the string exactly. A non-enum T
        /// throws InvalidOperationException, and no match throws ArgumentException.
        /// </summary>
        public static T GetEnumFromOriginalName<T>(this string originalName)
        {
            Type enumType = typeof(T);

            if (!enumType.IsEnum)
                throw new InvalidOperationException();

            FieldInfo[] fieldInfos = enumType.GetFields();
            foreach (FieldInfo fi in fieldInfos)
            {
                OriginalNameAttribute a = Attribute.GetCustomAttribute(fi, typeof(OriginalNameAttribute)) as OriginalNameAttribute;
                if (a != null && a.Name == originalName)
                    return (T)fi.GetValue(null);
            }

            throw new ArgumentException("Not found.", nameof(originalName));
        }
    }
}
