using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MivaDex.VelvoRia.NativeLibraries;

namespace MivaDex.VelvoRia.Internal.Util
{
    /// <summary>
    /// A native library shipped as an embedded resource of this assembly (VelvoRiaLogger,
    /// NativeCommandParser): the resource is written to a file in the temp folder once and loaded
    /// from there. A resource this assembly lacks fails the load, and so every function lookup.
    /// The libraries the tree lacks have managed replacements in stubs/ (compiled in): their
    /// functions are the replacement's public static method of the same name or, failing that,
    /// the one method with the delegate's signature.
    /// </summary>
    internal class NativeLibrary : NativeLibraryLoader
    {
        private static readonly Dictionary<string, Type> Replacements = new Dictionary<string, Type>
        {
            { ".StarLogger.Windows.dll", typeof(StarLogger) },
            { ".StarXpandCommandParser.Windows.dll", typeof(StarXpandCommandParser) },
        };

        public NativeLibrary(string resourceName) : base(resourceName)
        {
        }

        /// <summary>The function as a delegate: from the managed replacement where there is one, else from the loaded DLL.</summary>
        public T GetDelegate<T>(string FunctionName) where T : class
        {
            var replacement = Replacements.FirstOrDefault(r => LibraryName.EndsWith(r.Key, StringComparison.Ordinal)).Value;
            if (replacement == null)
            {
                return base.GetFunction<T>(FunctionName);
            }

            MethodInfo invoke = typeof(T).GetMethod("Invoke");
            var parameters = invoke.GetParameters().Select(p => p.ParameterType);
            var methods = replacement.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .Where(m => m.ReturnType == invoke.ReturnType && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(parameters))
                .ToList();
            MethodInfo method = methods.FirstOrDefault(m => m.Name == FunctionName) ?? (methods.Count == 1 ? methods[0] : null);
            if (method == null)
            {
                throw new EntryPointNotFoundException(FunctionName);
            }

            return System.Delegate.CreateDelegate(typeof(T), method) as T;
        }

        protected override string ResolvePath(string RuntimeId)
        {
            Assembly assembly = typeof(NativeLibrary).Assembly;

            using (Stream stream = assembly.GetManifestResourceStream(RuntimeId))
            {
                if (stream == null)
                {
                    throw new FileNotFoundException("Embedded native library not found.", RuntimeId);
                }

                string directory = Path.Combine(Path.GetTempPath(), assembly.GetName().Name, assembly.GetName().Version.ToString());
                Directory.CreateDirectory(directory);
                string path = Path.Combine(directory, RuntimeId);

                if (!File.Exists(path) || new FileInfo(path).Length != stream.Length)
                {
                    using (FileStream file = File.Create(path))
                    {
                        stream.CopyTo(file);
                    }
                }

                return path;
            }
        }
    }
}
