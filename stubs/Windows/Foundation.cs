// Stand-in for the Windows Runtime: asynchronous operations, geometry and the form decoder.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Windows.Foundation
{
    public enum AsyncStatus { Started, Completed, Canceled, Error }

    /// <summary>
    /// Only Status and Cancel exist here; the Windows Runtime IAsyncInfo also has Id, ErrorCode and
    /// Close.
    /// </summary>
    public interface IAsyncInfo
    {
        AsyncStatus Status { get; }
        void Cancel();
    }

    public interface IAsyncAction : IAsyncInfo { }

    /// <summary>
    /// Empty in this stub; the Windows Runtime interface adds GetResults and Completed.
    /// </summary>
    public interface IAsyncOperation<TResult> : IAsyncInfo { }

    /// <summary>
    /// One operation over a task: completed at once for plain calls, or later for a dialog or a
    /// queued callback.
    /// </summary>
    internal sealed class AsyncOperation<T> : IAsyncOperation<T>, IAsyncAction
    {
        internal readonly TaskCompletionSource<T> Source = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        internal Action Canceled;

        public AsyncStatus Status
        {
            get
            {
                switch (Source.Task.Status)
                {
                    case TaskStatus.RanToCompletion: return AsyncStatus.Completed;
                    case TaskStatus.Canceled: return AsyncStatus.Canceled;
                    case TaskStatus.Faulted: return AsyncStatus.Error;
                    default: return AsyncStatus.Started;
                }
            }
        }

        public void Cancel()
        {
            if (Source.TrySetCanceled() && Canceled != null)
                Canceled();
        }

        internal static AsyncOperation<T> Run(Func<T> work)
        {
            var operation = new AsyncOperation<T>();
            try
            {
                operation.Source.SetResult(work());
            }
            catch (Exception e)
            {
                operation.Source.SetException(e);
            }
            return operation;
        }
    }

    public struct Point
    {
        public Point(double x, double y) : this() { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Size
    {
        public Size(double width, double height) : this() { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Rect
    {
        public Rect(double x, double y, double width, double height) : this()
        {
            if (width < 0 || height < 0)
                throw new ArgumentException("Non-negative number required.");
            X = x; Y = y; Width = width; Height = height;
        }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        internal bool Overlaps(Rect other)
        {
            return X < other.X + other.Width && other.X < X + Width && Y < other.Y + other.Height && other.Y < Y + Height;
        }
    }

    public sealed class WwwFormUrlDecoderEntry
    {
        public string Name { get; internal set; }
        public string Value { get; internal set; }
    }

    /// <summary>
    /// Splits a query (a leading '?' allowed) into decoded name/value pairs, in order.
    /// </summary>
    public sealed class WwwFormUrlDecoder : ReadOnlyCollection<WwwFormUrlDecoderEntry>
    {
        public WwwFormUrlDecoder(string query)
            : base(query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(pair => pair.Split(new[] { '=' }, 2))
                .Select(parts => new WwwFormUrlDecoderEntry { Name = WebUtility.UrlDecode(parts[0]), Value = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : "" }).ToList())
        {
        }
    }
}

namespace System
{
    using global::Windows.Foundation;

    public static class WindowsRuntimeSystemExtensions
    {
        public static Task<T> AsTask<T>(this IAsyncOperation<T> source)
        {
            // Works only on this stub's AsyncOperation, since the cast throws for anything else,
            // unlike the real AsTask, which wraps any Windows Runtime operation.
            return ((AsyncOperation<T>)source).Source.Task;
        }

        public static Task AsTask(this IAsyncAction source)
        {
            // An action must have been created as AsyncOperation<object>, or this cast throws.
            return ((AsyncOperation<object>)source).Source.Task;
        }

        public static TaskAwaiter<T> GetAwaiter<T>(this IAsyncOperation<T> source)
        {
            return source.AsTask().GetAwaiter();
        }

        public static TaskAwaiter GetAwaiter(this IAsyncAction source)
        {
            return source.AsTask().GetAwaiter();
        }
    }
}
