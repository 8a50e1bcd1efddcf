// Part of the stand-in printer (stubs/StandInPrinter): its settings.
using System;
using System.Collections.Generic;

namespace StandInPrinter
{
    /// <summary>
    /// Settings as "name value" pairs. Command-line "--name value" wins over the environment
    /// variable STANDIN_PRINTER_&lt;NAME&gt; (upper case, '-' as '_'). The listen address also
    /// reads STANDIN_PRINTER, the variable the MivaDex.StarIO stand-in connects to.
    /// </summary>
    public class Options
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public Options() { }

        public Options(IEnumerable<string> args)
        {
            string name = null;
            foreach (string arg in args)
            {
                if (arg.StartsWith("--")) { if (name != null) { values[name] = "true"; } name = arg.Substring(2); }
                else if (name != null) { values[name] = arg; name = null; }
                else { throw new ArgumentException("Expected --name value, got " + arg); }
            }
            if (name != null) { values[name] = "true"; }
        }

        public Options Set(string name, string value)
        {
            values[name] = value;
            return this;
        }

        public string Get(string name, string fallback)
        {
            if (values.TryGetValue(name, out string v)) { return v; }
            string env = Environment.GetEnvironmentVariable("STANDIN_PRINTER_" + name.ToUpperInvariant().Replace('-', '_'));
            return string.IsNullOrEmpty(env) ? fallback : env;
        }

        public bool GetBool(string name, bool fallback)
        {
            return bool.Parse(Get(name, fallback.ToString()));
        }

        public int GetInt(string name, int fallback)
        {
            return int.Parse(Get(name, fallback.ToString()));
        }
    }
}
