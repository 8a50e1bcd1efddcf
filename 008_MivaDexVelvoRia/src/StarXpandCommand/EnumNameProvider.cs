using System;
using System.Text;

namespace MivaDex.VelvoRia.StarXpandCommand
{
    /// <summary>
    /// The name an enum value has in a StarXpandCommand document: the member name in lower case,
    /// words split by '_' (FullDirect -> "full_direct", No1 -> "no1", UK -> "uk").
    /// </summary>
    internal static class EnumNameProvider
    {
        public static string GetName(Enum value)
        {
            string name = value.ToString();
            var builder = new StringBuilder(name.Length + 4);

            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];

                if (char.IsUpper(c) && i > 0 && (char.IsLower(name[i - 1]) || char.IsDigit(name[i - 1])))
                {
                    builder.Append('_');
                }

                builder.Append(char.ToLowerInvariant(c));
            }

            return builder.ToString();
        }
    }
}
