using System;
using System.IO;
using System.Reflection;

namespace MivaDex.VelvoRia.Internal.Util
{
    /// <summary>
    /// A native library shipped as an embedded resource of this assembly (VelvoRiaLogger,
    /// NativeCommandParser): the resource is written to a file in the temp folder once and loaded
    /// from there. A resource this assembly lacks fails the load, and so every function lookup.
    /// </summary>
    internal class NativeLibrary : NativeLibraryLoader
    {
        public NativeLibrary(string resourceName) : base(resourceName)
        {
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
