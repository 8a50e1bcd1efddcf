/*
 * Converts stored integers back into enum values with a fallback, and finds an enum value's
 * position in a list; the RegistoryInfo property enums can be read through these helpers.
 */
using System;
using System.Collections.Generic;


namespace LabelSetup.Enum
{
    public static class EnumHelper
    {
        /// <summary>
        /// Example: 5 as PaperOrientation.Property is not defined, so the result is Portrate, the
        /// first value returned by GetValues.
        /// </summary>
        public static TEnum GetEnumValueOrDefault<TEnum>(this int value) where TEnum : struct, System.Enum
        {
            if (System.Enum.IsDefined(typeof(TEnum), value))
            {
                return (TEnum)System.Enum.ToObject(typeof(TEnum), value);
            }
            else
            {
                return GetFirstEnumValue<TEnum>();
            }
        }

        private static TEnum GetFirstEnumValue<TEnum>() where TEnum : struct, System.Enum
        {
            // Enum.GetValues sorts values by the unsigned magnitude of their underlying value, so
            // this is the lowest value, not necessarily the first one declared.
            return (TEnum)System.Enum.GetValues(typeof(TEnum)).GetValue(0);
        }

        public static int GetEnumIndex<TEnum>(TEnum value, List<TEnum> enumList) where TEnum : struct, System.Enum
        {
            for (int i = 0; i < enumList.Count; i++)
            {
                if (enumList[i].Equals(value))
                {
                    return i;
                }
            }
            // A value not in the list, or an empty list, also yields 0, the same result as a match
            // at the first position.
            return 0;
        }
    }
}
