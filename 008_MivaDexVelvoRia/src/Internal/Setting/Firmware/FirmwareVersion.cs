/*
 * Wraps a firmware version string and gives it ordering and equality. Ordering compares
 * numerically when both texts parse as System.Version and falls back to ordinal text otherwise,
 * while equality and hashing use the exact text, and IsValidFormat checks a major.minor shape.
 */
using System;

namespace MivaDex.VelvoRia.Internal.Setting.Firmware
{
    internal class FirmwareVersion : IComparable<FirmwareVersion>, IEquatable<FirmwareVersion>
    {
        private string versionText;

        public string VersionText
        {
            get
            {
                return versionText;
            }

            private set
            {
                versionText = value;
            }
        }

        public FirmwareVersion(string versionText)
        {
            VersionText = versionText;
        }

        public int CompareTo(FirmwareVersion other)
        {
            if (other is null)
            {
                // A null other sorts below any instance.
                return 1;
            }
            else
            {
                // When both sides parse, the parts compare as numbers, so "1.10" is greater than
                // "1.9".
                if (Version.TryParse(VersionText, out Version aVer) && Version.TryParse(other.VersionText, out Version dVer))
                {
                    return aVer.CompareTo(dVer);
                }

                // If either text fails to parse, ordinal character comparison decides, under which
                // "1.10" sorts before "1.9" because '1' precedes '9'.
                return string.Compare(VersionText, other.VersionText, StringComparison.Ordinal);
            }
        }

        public bool Equals(FirmwareVersion other)
        {
            if (other is null)
            {
                return false;
            }
            else
            {
                // Exact text match, so "1.0" and "1.00" are not equal here.
                return VersionText == other.VersionText;
            }
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FirmwareVersion);
        }

        public override int GetHashCode()
        {
            return VersionText.GetHashCode();
        }

        public static bool operator <(FirmwareVersion lhs, FirmwareVersion rhs)
        {
            return lhs.CompareTo(rhs) < 0;
        }

        public static bool operator >(FirmwareVersion lhs, FirmwareVersion rhs)
        {
            return lhs.CompareTo(rhs) > 0;
        }

        public static bool operator ==(FirmwareVersion lhs, FirmwareVersion rhs)
        {
            // The reference check first makes two nulls equal without calling Equals on null.
            if ((object)lhs == (object)rhs)
            {
                return true;
            }
            else if (lhs is null || rhs is null)
            {
                return false;
            }
            else
            {
                return lhs.Equals(rhs);
            }
        }

        public static bool operator !=(FirmwareVersion lhs, FirmwareVersion rhs)
        {
            return !(lhs == rhs);
        }

        public bool IsValidFormat
        {
            get
            {
                // Accepts one or two digits, a dot, then one or two digits: "1.05" passes, while
                // "1.2.3" and "100.1" fail.
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^[0-9]{1,2}\.[0-9]{1,2}$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                return regex.IsMatch(VersionText);
            }
        }
    }
}
