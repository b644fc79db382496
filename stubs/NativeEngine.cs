// Stand-in for the native load engine that the original mixed-mode assembly linked in. The engine
// can't be had here and is not rebuilt: this file holds only its opaque blocks and the entry
// points that the managed code calls, so that code can build and run.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace std
{
    /// <summary>
    /// The engine's log file stream.
    /// </summary>
    [NativeCppClass]
    [UnsafeValueType]
    [StructLayout(LayoutKind.Sequential)]
    public struct ofstream
    {
        private long _unused;
    }
}

/// <summary>
/// The engine's database connection.
/// </summary>
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential)]
public struct CMIDBConn
{
    private long _unused;
}

[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 1)]
public struct CMIDBClassLoader
{
    private long _unused;
}

/// <summary>
/// The engine's upload options block.
/// </summary>
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 264)]
public struct CMIOptions
{
    private long _unused;
}

/// <summary>
/// The engine's opened source table.
/// </summary>
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential)]
public struct CMITAB
{
    private long _unused;
}

/// <summary>
/// The engine's upload state for one table.
/// </summary>
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential)]
public struct CMIDBUpload
{
    private long _unused;
}

/// <summary>
/// The engine's entry points that the managed code calls.
/// </summary>
internal static class Module1
{
    internal static void EndUpload(EasyLoaderCore.UploadSettings settings, bool rollback)
    {
        // The engine's end of an upload: no engine here, so nothing to commit or roll back.
    }

    internal static unsafe void DestroyOptions(CMIOptions* options)
    {
        // The engine releases what the options block holds: no engine here, so it holds nothing.
    }

    internal static unsafe void delete(void* block, ulong size)
    {
        Marshal.FreeHGlobal((IntPtr)block);
    }

    internal static void bih()
    {
        // The engine's shutdown start: no engine here, so nothing to stop.
    }

    internal static void ALTerm()
    {
        // The engine's termination: no engine here, so nothing to terminate.
    }

    internal static void DeleteResourceStringBuffer()
    {
        // The engine's resource string buffer: no engine here, so no buffer to free.
    }

    internal static unsafe void __ExceptionPtrCopy(void* destination, void* source)
    {
        Buffer.MemoryCopy(source, destination, 16, 16);
    }

    internal static unsafe void __ExceptionPtrDestroy(void* exception)
    {
        new Span<byte>(exception, 16).Clear();
    }
}
