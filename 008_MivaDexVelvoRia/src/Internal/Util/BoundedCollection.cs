using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MivaDex.VelvoRia.Internal.Extensions;

namespace MivaDex.VelvoRia.Internal.Util
{
    /// <summary>
    /// Thread-safe FIFO buffer with a maximum size: the ports' receive buffers and the discovery
    /// caches. Adding past the capacity drops the oldest items.
    /// </summary>
    internal class BoundedCollection<T> : IEnumerable<T>
    {
        private readonly List<T> items = new List<T>();

        private readonly int capacity;

        public BoundedCollection(int capacity)
        {
            this.capacity = capacity;
        }

        public int Count
        {
            get { lock (items) { return items.Count; } }
        }

        public void Add(T item)
        {
            lock (items)
            {
                items.Add(item);
                Trim();
            }
        }

        public void Push(T item) => Add(item);

        public void Push(IEnumerable<T> values)
        {
            lock (items)
            {
                items.AddRange(values);
                Trim();
            }
        }

        /// <summary>Removes and returns the first item, or the default value when empty.</summary>
        public T Pop()
        {
            lock (items)
            {
                return items.Count == 0 ? default(T) : items.PopFirst();
            }
        }

        /// <summary>Removes and returns up to count items from the front.</summary>
        public T[] Pop(int count)
        {
            lock (items)
            {
                return items.PopMany(Math.Min(count, items.Count));
            }
        }

        /// <summary>
        /// Waits until count items are there or timeout ms have passed, then removes and returns
        /// up to count items from the front.
        /// </summary>
        public T[] Pop(int count, int timeout)
        {
            WaitFor(() => count <= Count, timeout);
            return Pop(count);
        }

        /// <summary>Waits up to timeout ms for an item, then removes and returns every item.</summary>
        public T[] PopAll(int timeout)
        {
            WaitFor(() => 0 < Count, timeout);
            return Pop(int.MaxValue);
        }

        /// <summary>Removes and returns up to length items starting at offset.</summary>
        public T[] PopRange(int offset, int length)
        {
            lock (items)
            {
                if (offset < 0 || items.Count <= offset || length <= 0)
                {
                    return Array.Empty<T>();
                }

                int n = Math.Min(length, items.Count - offset);
                T[] result = items.GetRange(offset, n).ToArray();
                items.RemoveRange(offset, n);
                return result;
            }
        }

        /// <summary>Returns up to count items from the front without removing them.</summary>
        public T[] Peek(int count)
        {
            lock (items)
            {
                return items.Take(Math.Max(count, 0)).ToArray();
            }
        }

        public void RemoveRange(int offset, int length)
        {
            lock (items)
            {
                if (offset < 0 || items.Count <= offset)
                {
                    return;
                }

                items.RemoveRange(offset, Math.Min(length, items.Count - offset));
            }
        }

        public T[] ToArray()
        {
            lock (items) { return items.ToArray(); }
        }

        public void Clear()
        {
            lock (items) { items.Clear(); }
        }

        /// <summary>Enumerates a snapshot, so other threads may add while it runs.</summary>
        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)ToArray()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private static void WaitFor(Func<bool> condition, int timeout)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            while (!condition() && stopwatch.ElapsedMilliseconds < timeout)
            {
                System.Threading.Thread.Sleep(10);
            }
        }

        private void Trim()
        {
            if (capacity < items.Count)
            {
                items.RemoveRange(0, items.Count - capacity);
            }
        }
    }
}
