/*
 * String and double extension helpers for checking, converting and rounding numbers.
 */
using System;
using System.Windows.Controls;

namespace LabelSetup.Util
{
    public static class Validation
    {

        public static bool IsNumeric(this string value)
        {
            double resultNum;
            // Parses with the current culture's number format, so the decimal separator accepted
            // depends on the thread culture.
            return double.TryParse(value, out resultNum);
        }

        public static double ToNumeric(this string value)
        {
            Double resultNum;
            // TryParse sets the result to 0 on failure, so "abc" returns 0, the same as "0"; call
            // IsNumeric first to tell them apart.
            double.TryParse(value, out resultNum);
            return resultNum;
        }

        public static double ToRoundDecimal(this double number, int decimalPlaces)
        {
            // Midpoints round away from zero: 2.5 gives 3 and -2.5 gives -3 with 0 places, rather
            // than to the even neighbour.
            return Math.Round(number, decimalPlaces, MidpointRounding.AwayFromZero);
        }
    }
}
