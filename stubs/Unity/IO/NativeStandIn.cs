// Stand-in loader for the iOS natives ([DllImport("__Internal")]): resolves "__Internal" to libInternal.so,
// the native stand-in built from stubs/Native/internal_stub.c next to the build.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Loader;

namespace UnityEngine
{
    static class NativeStandIn
    {
        delegate void LogSink(IntPtr line);
        delegate void SetLog(IntPtr sink);
        static readonly LogSink sink = line => Console.WriteLine(Marshal.PtrToStringUTF8(line));
        static IntPtr lib;

        // Runs when the engine stand-in is loaded, before any game code: the runtime asks here for any
        // native library it can't find itself.
        [ModuleInitializer]
        internal static void Init()
        {
            AssemblyLoadContext.Default.ResolvingUnmanagedDll += (asm, name) =>
            {
                if (name != "__Internal") return IntPtr.Zero;
                if (lib != IntPtr.Zero) return lib;
                foreach (string dir in new[] { Path.GetDirectoryName(asm.Location), AppContext.BaseDirectory })
                {
                    string file = Path.Combine(dir ?? "", "libInternal.so");
                    if (!File.Exists(file)) continue;
                    lib = NativeLibrary.Load(file);
                    // The native lines go through Console.Out, like the game's own log.
                    Marshal.GetDelegateForFunctionPointer<SetLog>(NativeLibrary.GetExport(lib, "internal_stub_set_log"))(
                        Marshal.GetFunctionPointerForDelegate(sink));
                    return lib;
                }
                return IntPtr.Zero;
            };
        }
    }
}
