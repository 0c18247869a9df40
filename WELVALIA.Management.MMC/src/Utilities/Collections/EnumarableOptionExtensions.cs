/*
 * Reads an element by position as an Option, turning an out-of-range index into None.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace WELVALIA.Utilities.Collections
{
    public static class EnumarableOptionExtensions
    {
        public static Option<T> HeadOption<T>(this IEnumerable<T> enumerable)
        {
            return enumerable.ElementAtOption(0);
        }

        public static Option<T> ElementAtOption<T>(this IEnumerable<T> enumerable, int index)
        {
            try
            {
                // ElementAt throws ArgumentOutOfRangeException for a negative index or one past
                // the end, and a null element becomes None through Create.
                return Option.Create(enumerable.ElementAt(index));
            }
            catch (ArgumentOutOfRangeException)
            {
                return new None<T>();
            }
        }
    }
}
