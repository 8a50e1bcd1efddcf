/*
 * Computes barcode check values: an ASCII EAN check digit, a Code 128 checksum, and the two Code
 * 93 check characters, where the second is computed over the data with the first appended.
 */
using System.Collections.Generic;
internal static class BarcodeChecksums {
    /// <summary>
    /// Digits are ASCII codes. The rightmost of the first length digits gets weight 3, and weights
    /// alternate 3 and 1 leftward. For example, "12" with length 2 gives 2*3+1=7, then 10-7=3, so
    /// it returns '3'. Returns 0 if the array is shorter than length.
    /// </summary>
    internal static byte ComputeEanCheckDigit(byte[] digits, int length) {
        if (digits.Length < length) {
            return 0;
        }
        int sum = 0;
        int last = length - 1;
        for (int index = last; 0 <= index; index--) {
            if ((index + last % 2) % 2 == 0) {
                sum += (digits[index] - 48) * 3;
            } else {
                sum += digits[index] - 48;
            }
        }
        if ((sum = sum % 10) != 0) {
            sum = 10 - sum;
        }
        sum += 48;
        return (byte)sum;
    }

    internal static byte ComputeCode128Checksum(List<byte> values) {
        int sum = 0;
        sum += values[0];
        for (int index = 1; index < values.Count; index++) {
            sum += values[index] * index;
        }
        sum %= 103;
        return (byte)sum;
    }

    internal static byte[] ComputeCode93Checksums(List<byte> values) {
        List<byte> checks = new List<byte>();
        checks.Add(ComputeCode93CheckC(values));
        List<byte> extended = new List<byte>();
        extended.AddRange(values);
        extended.AddRange(checks);
        checks.Add(ComputeCode93CheckK(extended));
        return checks.ToArray();
    }

    private static byte ComputeCode93CheckC(List<byte> values) {
        int sum = 0;
        // Index 0 is skipped. The last element has weight 1, and weights rise leftward, wrapping
        // after 20 here and after 15 in the K check.
        for (int index = 1; index < values.Count; index++) {
            sum += values[index] * ((values.Count - index - 1) % 20 + 1);
        }
        sum %= 47;
        return (byte)sum;
    }

    private static byte ComputeCode93CheckK(List<byte> values) {
        int sum = 0;
        for (int index = 1; index < values.Count; index++) {
            sum += values[index] * ((values.Count - index - 1) % 15 + 1);
        }
        sum %= 47;
        return (byte)sum;
    }
}
