/*
 * Resolves assemblies the runtime cannot find by loading them from compressed resources embedded
 * in this assembly. Attach hooks ResolveAssembly onto the current AppDomain's AssemblyResolve
 * event once. Each request checks, in order, a cache of names already known to be missing, then
 * any loaded assembly with the same name and culture, and only then maps the lowercase name to a
 * resource, inflates it and loads the bytes, with symbols when a matching entry exists. The name
 * tables are filled once by the static constructor and only read afterwards; the miss cache is
 * shared across threads under a lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading;

namespace Costura
{
    internal static class AssemblyLoader
    {
        /// <summary>
        /// Guards every read and write of nullCache, since AssemblyResolve can be raised on several
        /// threads at once.
        /// </summary>
        static object nullCacheLock = new object();

        /// <summary>
        /// Full requested names (as given in ResolveEventArgs.Name) that no embedded resource could
        /// satisfy; only the key's presence matters, the bool is always true.
        /// </summary>
        static Dictionary<string, bool> nullCache = new Dictionary<string, bool>();

        /// <summary>
        /// Maps a lowercase simple name, optionally prefixed with a culture name, to the manifest
        /// resource holding that assembly's bytes.
        /// </summary>
        static Dictionary<string, string> assemblyNames = new Dictionary<string, string>();

        /// <summary>
        /// Same key scheme as assemblyNames, but pointing at symbol resources; a key missing here
        /// just means the assembly loads without symbols.
        /// </summary>
        static Dictionary<string, string> symbolNames = new Dictionary<string, string>();

        /// <summary>
        /// 0 until Attach runs, then 1; changed only through Interlocked so two racing Attach calls
        /// cannot both subscribe.
        /// </summary>
        static int isAttached;

        /// <summary>
        /// Keys must stay lowercase because ReadFromEmbeddedResources lowercases the requested name
        /// before looking it up; only costura and microsoft.xaml.behaviors get symbol entries.
        /// </summary>
        static AssemblyLoader()
        {
            assemblyNames.Add("costura", "costura.costura.dll.compressed");
            symbolNames.Add("costura", "costura.costura.pdb.compressed");
            assemblyNames.Add("microsoft.xaml.behaviors", "costura.microsoft.xaml.behaviors.dll.compressed");
            symbolNames.Add("microsoft.xaml.behaviors", "costura.microsoft.xaml.behaviors.pdb.compressed");
            assemblyNames.Add("reactiveproperty.core", "costura.reactiveproperty.core.dll.compressed");
            assemblyNames.Add("reactiveproperty", "costura.reactiveproperty.dll.compressed");
            assemblyNames.Add("reactiveproperty.wpf", "costura.reactiveproperty.wpf.dll.compressed");
            assemblyNames.Add("system.componentmodel.annotations", "costura.system.componentmodel.annotations.dll.compressed");
            assemblyNames.Add("system.diagnostics.diagnosticsource", "costura.system.diagnostics.diagnosticsource.dll.compressed");
            assemblyNames.Add("system.reactive", "costura.system.reactive.dll.compressed");
            assemblyNames.Add("system.runtime.compilerservices.unsafe", "costura.system.runtime.compilerservices.unsafe.dll.compressed");
            assemblyNames.Add("system.threading.tasks.extensions", "costura.system.threading.tasks.extensions.dll.compressed");
        }

        static string CultureToString(CultureInfo culture)
        {
            // Maps a null culture to the empty string so a null culture and the invariant culture
            // (whose Name is empty) compare as equal in ReadExistingAssembly.
            if (culture == null)
            {
                return "";
            }
            return culture.Name;
        }

        static Assembly ReadExistingAssembly(AssemblyName name)
        {
            var currentDomain = AppDomain.CurrentDomain;
            var assemblies = currentDomain.GetAssemblies();

            foreach (var assembly in assemblies)
            {
                var assemblyName = assembly.GetName();
                // Matches on simple name and culture only, case-insensitively; version and public
                // key token are ignored, so any loaded version of the name is returned.
                if (string.Equals(assemblyName.Name, name.Name, StringComparison.InvariantCultureIgnoreCase) && string.Equals(CultureToString(assemblyName.CultureInfo), CultureToString(name.CultureInfo), StringComparison.InvariantCultureIgnoreCase))
                {
                    return assembly;
                }
            }

            return null;
        }

        static void CopyTo(Stream source, Stream destination)
        {
            var buffer = new byte[81920];
            int read;
            // Read returns 0 only at end of stream, so each chunk of up to 81920 bytes is written
            // until the source is drained.
            while ((read = source.Read(buffer, 0, buffer.Length)) != 0)
            {
                destination.Write(buffer, 0, read);
            }
        }

        static Stream LoadStream(string fullName)
        {
            var currentAssembly = Assembly.GetExecutingAssembly();
            // Compressed resources are inflated with Deflate into memory; the using blocks dispose
            // the resource and inflater, while the returned MemoryStream is rewound to position 0
            // so readers start at the first byte.
            if (fullName.EndsWith(".compressed"))
            {
                using (var stream = currentAssembly.GetManifestResourceStream(fullName))
                using (var decompressStream = new DeflateStream(stream, CompressionMode.Decompress))
                {
                    var memStream = new MemoryStream();
                    CopyTo(decompressStream, memStream);
                    memStream.Position = 0;
                    return memStream;
                }
            }

            // Uncompressed names return the raw resource stream, which is null when no resource of
            // that name exists.
            return currentAssembly.GetManifestResourceStream(fullName);
        }


        static Stream LoadStream(Dictionary<string, string> resourceNames, string name)
        {
            string resourceName;

            if (resourceNames.TryGetValue(name, out resourceName))
            {
                return LoadStream(resourceName);
            }

            // Returns null when the name has no table entry, which callers treat as "not
            // embedded".
            return null;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Dispose not required as we do not own the stream")]
        static byte[] ReadStream(Stream stream)
        {
            // Sizes the buffer from Length, so the stream must support seeking; the MemoryStream
            // from LoadStream does.
            var buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            return buffer;
        }

        static Assembly ReadFromEmbeddedResources(Dictionary<string, string> assemblyNames, Dictionary<string, string> symbolNames, AssemblyName requestedAssemblyName)
        {
            var assemblyName = requestedAssemblyName.Name.ToLowerInvariant();
            // A specific culture prefixes the key with its name, e.g. culture "ja-JP" and name
            // "Foo.resources" give "ja-JP.foo.resources"; only the simple name part is lowercased.
            if (requestedAssemblyName.CultureInfo != null && !string.IsNullOrEmpty(requestedAssemblyName.CultureInfo.Name))
            {
                assemblyName = requestedAssemblyName.CultureInfo.Name + "." + assemblyName;
            }

            byte[] assemblyData;
            // Example: "ReactiveProperty, Version=…, Culture=neutral" becomes "reactiveproperty",
            // found as costura.reactiveproperty.dll.compressed; no symbol entry exists, so the
            // plain Assembly.Load path is taken.
            using (var stream = LoadStream(assemblyNames, assemblyName))
            {
                if (stream == null)
                {
                    return null;
                }
                assemblyData = ReadStream(stream);
            }

            using (var symbolsStream = LoadStream(symbolNames, assemblyName))
            {
                if (symbolsStream != null)
                {
                    var mdbData = ReadStream(symbolsStream);
                    return Assembly.Load(assemblyData, mdbData);
                }
            }

            return Assembly.Load(assemblyData);
        }

        /// <summary>
        /// Handler for AppDomain.AssemblyResolve; returning null tells the runtime this handler
        /// could not supply the assembly.
        /// </summary>
        public static Assembly ResolveAssembly(object sender, ResolveEventArgs e)
        {
            lock (nullCacheLock)
            {
                // A name already recorded as missing is rejected without scanning loaded
                // assemblies or resources again.
                if (nullCache.ContainsKey(e.Name))
                {
                    return null;
                }
            }

            var requestedAssemblyName = new AssemblyName(e.Name);

            var existing = ReadExistingAssembly(requestedAssemblyName);
            if (existing != null)
            {
                return existing;
            }

            var assembly = ReadFromEmbeddedResources(assemblyNames, symbolNames, requestedAssemblyName);
            if (assembly == null)
            {
                // The miss is recorded before the Retargetable fallback so that if Assembly.Load
                // raises AssemblyResolve again for the same name, the nested call returns null at
                // once instead of recursing.
                lock (nullCacheLock)
                {
                    nullCache[e.Name] = true;
                }

                // Only retargetable references get a second chance through the normal loader; all
                // others return null.
                if ((requestedAssemblyName.Flags & AssemblyNameFlags.Retargetable) != 0)
                {
                    assembly = Assembly.Load(requestedAssemblyName);
                }
            }
            return assembly;
        }

        public static void Attach()
        {
            // Exchange sets the flag to 1 and returns the old value, so only the first call sees 0
            // and subscribes; later calls return without adding the handler again.
            if (Interlocked.Exchange(ref isAttached, 1) == 1)
            {
                return;
            }

            var currentDomain = AppDomain.CurrentDomain;

            currentDomain.AssemblyResolve += ResolveAssembly;
        }
    }
}
