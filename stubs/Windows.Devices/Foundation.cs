// Stand-in for WinRT Windows.Foundation async operations, the AsTask() bridge and IBuffer with
// its AsBuffer()/ToArray() extensions (System.Runtime.WindowsRuntime), as far as 008 calls them.
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Foundation
{
    /// <summary>An asynchronous WinRT call.</summary>
    public interface IAsyncOperation<TResult>
    {
    }

    /// <summary>Here an asynchronous call is a wrapper around a task.</summary>
    internal sealed class TaskOperation<TResult> : IAsyncOperation<TResult>
    {
        internal TaskOperation(Task<TResult> task)
        {
            Task = task;
        }

        internal Task<TResult> Task { get; }

        internal static IAsyncOperation<TResult> FromResult(TResult result)
        {
            return new TaskOperation<TResult>(System.Threading.Tasks.Task.FromResult(result));
        }
    }

    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

    public sealed class Deferral
    {
        public void Complete()
        {
        }
    }
}

namespace Windows.Storage.Streams
{
    /// <summary>A WinRT byte buffer.</summary>
    public interface IBuffer
    {
        uint Length { get; }
    }

    internal sealed class ByteBuffer : IBuffer
    {
        internal ByteBuffer(byte[] data)
        {
            Data = data;
        }

        internal byte[] Data { get; }

        public uint Length => (uint)Data.Length;
    }
}

namespace System
{
    public static class WindowsRuntimeSystemExtensions
    {
        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> operation)
        {
            // Works only on operations made by this stub; the real AsTask takes any
            // IAsyncOperation.
            return ((TaskOperation<TResult>)operation).Task;
        }
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    public static class WindowsRuntimeBufferExtensions
    {
        public static IBuffer AsBuffer(this byte[] source)
        {
            return new ByteBuffer(source);
        }

        public static byte[] ToArray(this IBuffer source)
        {
            // A buffer not made by AsBuffer gives an empty array here, where the real ToArray
            // copies any IBuffer.
            return source is ByteBuffer buffer ? buffer.Data.ToArray() : new byte[0];
        }
    }
}
