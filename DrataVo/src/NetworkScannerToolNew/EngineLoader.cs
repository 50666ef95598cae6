/*
 * Loads the OCR engine DLL from the install folder recorded in the registry, binds three of its
 * exports to delegates and asks it for a licensed engine object, which callers reach through
 * Engine. All loading happens in the constructor. On any failure it catches the exception, unloads
 * the DLL and leaves Engine null, so callers must check Engine rather than expect an exception.
 * Dispose undoes the steps in order: it drops the COM reference and forces finalization,
 * deinitializes the engine, then frees the DLL only if the DLL says it can be unloaded.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;

/// <summary>
/// Class to use ROC engine
/// </summary>
namespace NetworkScannerToolNew
{
    /// <summary>
    /// Owns one DLL handle and the engine created from it. Create one instance, use Engine, then
    /// call Dispose once.
    /// </summary>
    public class EngineLoader : IDisposable
    {
        /// <summary>
        /// Use an altered search path for loading DLL
        /// </summary>
        private const uint LOAD_WITH_ALTERED_SEARCH_PATH = 0x00000008;
        /// <summary>
        /// Instace of ROC engine
        /// </summary>
        private FREngine.IEngine engine;
        /// <summary>
        /// Handle to loaded DLL
        /// </summary>
        private IntPtr dllHandle = IntPtr.Zero;
        /// <summary>
        /// Function ponter to "GetEngineObjectEx" method of FREngine.dll
        /// </summary>
        private GetEngineObjectEx getEngineObject;
        /// <summary>
        /// Function pointer to "DeinitializeEngine" method of FREngine.dll
        /// </summary>
        private DeinitializeEngine deinitializeEngine;
        /// <summary>
        /// Function pointer to "DllCanUnloadNow" method of FREngine.dll
        /// </summary>
        private DllCanUnloadNow dllCanUnloadNow;

        /// <summary>
        /// Instance of ROC Engine
        /// </summary>
        public FREngine.IEngine Engine
        {
            get { return this.engine; }
        }

        /// <summary>
        /// Prototype of GetEngineObjectEx Method
        /// </summary>
        /// <param name="devSN">DevSN string</param>
        /// <param name="pathFolder">If dll don't exist, its path</param>
        /// <param name="unknown"></param>
        /// <param name="bunknown"></param>
        /// <param name="License">Path of a license file</param>
        /// <param name="Password">Password for the license file</param>
        /// <param name="engine">Instance of output engine</param>
        /// <returns></returns>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate int GetEngineObjectEx(string devSN, string pathFolder, string unknown, bool bunknown, string License, string Password, ref FREngine.IEngine engine);

        /// <summary>
        /// Prototype of DeinitializeEngine method
        /// </summary>
        /// <returns></returns>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int DeinitializeEngine();

        /// <summary>
        /// Prototype of DllCanUnloadNow
        /// </summary>
        /// <returns></returns>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int DllCanUnloadNow();

        /// <summary>
        /// With LOAD_WITH_ALTERED_SEARCH_PATH and a full path, Windows resolves the DLL's own
        /// dependencies from that DLL's folder rather than the application folder.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern IntPtr LoadLibraryEx(string dllToLoad, IntPtr reserved, uint flags);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        [DllImport("kernel32.dll")]
        private static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// Constructor
        /// </summary>
        /// 
        public EngineLoader()
        {
            //Bugzilla Bug 2764 Start
            string fre_engine_path = Path.Combine(FreConfig.GetInstalledLocation() + "Bin", "FREngine.dll");
            string developerSerialNumber = FreConfig.GetDeveloperSN();
 
            // The path is built by concatenation, so the registry value must already end with a
            // separator: "C:\Engine\" becomes "C:\Engine\Bin\FREngine.dll".
            dllHandle = LoadLibraryEx(fre_engine_path, IntPtr.Zero, LOAD_WITH_ALTERED_SEARCH_PATH);

            try
            {
                // Throwing inside the try sends a failed load to the same cleanup as a failed
                // engine creation.
                if (dllHandle == IntPtr.Zero)
                {
                    throw new Exception("Can't load " + fre_engine_path);
                }

                IntPtr getEngineObjectPtr = GetProcAddress(dllHandle, "GetEngineObjectEx");
                if (getEngineObjectPtr == IntPtr.Zero)
                {
                    throw new Exception("Can't find GetEngineObject function");
                }

                IntPtr deinitializeEnginePtr = GetProcAddress(dllHandle, "DeinitializeEngine");
                if (deinitializeEnginePtr == IntPtr.Zero)
                {
                    throw new Exception("Can't find DeinitializeEngine function");
                }

                IntPtr dllCanUnloadNowPtr = GetProcAddress(dllHandle, "DllCanUnloadNow");
                if (dllCanUnloadNowPtr == IntPtr.Zero)
                {
                    throw new Exception("Can't find DllCanUnloadNow function");
                }

                // Delegates are built only after all three exports are found, so either all three
                // fields are set or none are.
                this.getEngineObject = (GetEngineObjectEx)Marshal.GetDelegateForFunctionPointer(getEngineObjectPtr, typeof(GetEngineObjectEx));
                this.deinitializeEngine = (DeinitializeEngine)Marshal.GetDelegateForFunctionPointer(deinitializeEnginePtr, typeof(DeinitializeEngine));
                this.dllCanUnloadNow = (DllCanUnloadNow)Marshal.GetDelegateForFunctionPointer(dllCanUnloadNowPtr, typeof(DllCanUnloadNow));

                // Takes the first *.LocalLicense file at the top level of the install folder. If
                // there is none, indexing throws and the catch unloads everything.
                string[] licensefile = Directory.GetFiles(FreConfig.GetInstalledLocation(), "*.LocalLicense", SearchOption.TopDirectoryOnly);

                string password = "YOUR_LICENSE_PASSWORD";

                int hr = this.getEngineObject(developerSerialNumber, null,null, true, licensefile[0], password, ref this.engine);
                Marshal.ThrowExceptionForHR(hr);
            
            }
            catch (Exception)
            {
                // Clean up if anything fails.
                this.engine = null;
                // Collecting twice around WaitForPendingFinalizers releases any runtime wrapper
                // for the engine before the DLL is freed.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();

                // Resetting the handle and delegates leaves Engine null, so a later Dispose does
                // nothing.
                FreeLibrary(this.dllHandle);
                this.dllHandle = IntPtr.Zero;
                this.getEngineObject = null;
                this.deinitializeEngine = null;
                this.dllCanUnloadNow = null;
            }
        }

        /// <summary>
        /// Releases the ROC engine and unloads FREngine.dll
        /// </summary>
        public void Dispose()
        {
            // Only an instance whose engine was created still holds the DLL and delegates, so this
            // check also guards the calls below.
            if (this.engine != null)
            {
                // Release COM resources.
                this.engine = null;
                // The forced collection must run before DeinitializeEngine, so that no COM
                // reference to the engine is alive during teardown.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                // Release DLL
                int hr = this.deinitializeEngine();
                // This overwrites the DeinitializeEngine result, so only the DllCanUnloadNow code
                // reaches the check and the final throw.
                hr = this.dllCanUnloadNow();
                if (hr == 0) // 0 means S_OK
                {
                    FreeLibrary(this.dllHandle);
                }

                // The handle is cleared either way, so a DLL that refused to unload stays loaded
                // for the rest of the process.
                this.dllHandle = IntPtr.Zero;
                this.getEngineObject = null;
                this.deinitializeEngine = null;
                this.dllCanUnloadNow = null;
                // ThrowExceptionForHR throws only for failure codes, so S_OK and S_FALSE return
                // normally. Because engine is already null, a repeated Dispose skips everything.
                Marshal.ThrowExceptionForHR(hr);
            }
        }
        //Bugzilla Bug 2764 End
    }
}
