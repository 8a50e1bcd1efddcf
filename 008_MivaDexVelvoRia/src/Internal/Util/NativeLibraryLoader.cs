using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace MivaDex.VelvoRia.Internal.Util
{
    /// <summary>
    /// this class wrapped DLL.
    /// </summary>
    abstract class NativeLibraryLoader : IDisposable
    {
        /// <summary>
        /// load a DLL
        /// </summary>
        /// <param name="AssemblyName">
        /// the file name of the DLL.
        /// </param>
        /// <returns>
        /// the instance handle of DLL.this argument is zero if you failed to load DLL.
        /// </returns>
        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "LoadLibrary")]
        private static extern System.IntPtr LoadLibrary(string AssemblyName);

       /// <summary>
       /// load a DLL when the DLL is packaged for UWP applications
       /// </summary>
       /// <param name="AssemblyName">
       /// the file name of the DLL.
       /// </param>
       /// <param name="Flags">load flags</param>
       /// <returns>
       /// library handle the DLL.this value is valid if value other than zero are returned.
       /// </returns>
        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "LoadPackagedLibrary")]
        public static extern IntPtr LoadPackagedLibrary(String AssemblyName, Int32 Flags = 0);


        /// <summary>
        /// get the instance handle of the exported function.
        /// </summary>
        /// <param name="library">instance handle of DLL</param>
        /// <param name="Function">the name of the exported function.</param>
        /// <returns>
        /// the address of the exported function if succeeded,otherwise zero.
        /// </returns>
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true, SetLastError = true)]
        public static extern IntPtr GetProcAddress(IntPtr library, [MarshalAs(UnmanagedType.LPStr)] string Function);

         
        /// <summary>
        /// this function release the instance handle of DLL.
        /// </summary>
        /// <param name="library">instance handle of DLL</param>
        /// <returns>
        /// true if succeeded to release the instance handle of DLL.otherwise false.
        /// </returns>
        [DllImport("kernel32", SetLastError = true)]
        private static extern bool FreeLibrary(IntPtr library);

        /// <summary>
        /// the loaded instance handles by library name.
        /// </summary>
        private static Dictionary<string, IntPtr> libraries = new Dictionary<string, IntPtr>();

        /// <summary>
        /// the number of instances holding each shared handle, by library name.
        /// </summary>
        private static Dictionary<string, int> referenceCounts = new Dictionary<string, int>();

        /// <summary>
        /// this is a sync object for loading and releasing the DLLs.
        /// </summary>
        private static object syncObject = new Object();

        /// <summary>
        /// get the path of the DLL to load.
        /// </summary>
        /// <returns>the path of the DLL</returns>
        protected abstract string ResolvePath(string RuntimeId);

        /// <summary>
        /// the library name of the DLL.
        /// </summary>
        public string LibraryName
        {
            get
            {
                return assemblyName;
            }
        }

        /// <summary>
        /// this variable stores the library name.
        /// </summary>
        private readonly string assemblyName;

        /// <summary>
        /// this constructor preserve the value of the argument RuntimeId.
        /// </summary>
        /// <param name="RuntimeId">the library name of the DLL.</param>
        public NativeLibraryLoader(string RuntimeId)
        {
            // This name is both the key for the shared handle cache and the argument to
            // ResolvePath.
            this.assemblyName = RuntimeId;
        }

        /// <summary>
        /// Zero means this instance holds no library handle.
        /// </summary>
        private IntPtr handle = IntPtr.Zero;

        private IntPtr Handle
        {
            set
            {
                handle = value;
            }
            get
            {
                return handle;
            }
        }

        /// <summary>
        /// this method return TRUE when the instance handle of the DLL is loaded.
        /// </summary>
        public Boolean IsLoaded
        {
            get
            {
                return Handle != IntPtr.Zero ? true : false;
            }
        }

        /// <summary>
        /// this method  load the instance handle of the DLL.
        /// see also <code>UnloadAssembly</code>
        /// </summary>
        private void LoadAssembly()
        {
            lock (syncObject)
            {
                if (IsLoaded)
                {
                    return;
                }

                //this DLL already loaded.
                if (libraries.ContainsKey(this.LibraryName))
                {
                    // Handles are shared across instances by LibraryName, not by resolved path, so
                    // loaders with the same name reuse one LoadLibrary handle.
                    Handle = libraries[this.LibraryName];
                    referenceCounts[this.LibraryName]++;
                    return;
                }

                //LoadLibrary here
                string Assembly = ResolvePath(this.LibraryName);
                // ResolvePath runs while holding the static lock that all loaders share.
                Handle = LoadLibrary(Assembly);

                //try to store the instance handle of the DLL.
                if (Handle == IntPtr.Zero)
                {
                    // Handle stays zero and nothing is cached, so a later call tries the load
                    // again. GetLastWin32Error is meaningful here because the import sets
                    // SetLastError.
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                libraries[this.LibraryName] = Handle;
                referenceCounts[this.LibraryName] = 1;
            }
        }

        /// <summary>
        /// this method  release the instance handle of the DLL.
        /// see also <code>LoadAssembly</code>.
        /// </summary>
        private void UnloadAssembly()
        {
            lock (syncObject)
            {
                if (!IsLoaded)
                {
                    return;
                }

                // The last holder frees the library; the handle and the shared entry are cleared
                // whatever FreeLibrary returns.
                if (--referenceCounts[this.LibraryName] == 0)
                {
                    FreeLibrary(Handle);
                    libraries.Remove(this.LibraryName);
                    referenceCounts.Remove(this.LibraryName);
                }

                //invalidate the handle of the DLL
                Handle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// this function get the address of the exported function.
        /// </summary>
        /// <param name="FunctionName">the name of the exported function.</param>
        /// <returns>the exported function as a delegate.</returns>
        public T GetFunction<T>(string FunctionName) where T : class
        {
            // The library loads on first use. A failed load throws Win32Exception here, before any
            // lookup.
            LoadAssembly();

            // The function name is marshalled as ANSI. ThrowOnUnmappableChar makes a name with
            // unmappable characters throw instead of being replaced.
            IntPtr pointer = GetProcAddress(Handle, FunctionName);

            //error
            if (pointer == IntPtr.Zero)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            // T must be a delegate type matching the native signature.
            // GetDelegateForFunctionPointer throws for a non-delegate type even though the class
            // constraint allows it.
            return Marshal.GetDelegateForFunctionPointer<T>(pointer);
        }

        /// <summary>
        /// this function release the class instance and the instance handle of the DLL.
        /// </summary>
        public void Dispose() => UnloadAssembly();

    }
}
