/*
 * Holds fixed, read-only values: a brand path name and a legacy flag.
 */
using MivaDex.StarCommandManager.CommandParser;

namespace RemoteConfigSetting
{
    internal static class Definitions
    {
        internal static readonly string PathBrandName = "Star mPOP";
        internal static readonly bool IsLegacy = false;
    }
}
