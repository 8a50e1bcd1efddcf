/*
 * Bulk add, fixed-size batch take and non-blocking drain for a BlockingCollection.
 */
namespace MivaDex.VelvoRia.Internal.Extensions
{
	using System.Collections.Concurrent;
	using System.Collections.Generic;

	internal static class BlockingCollectionExtensions
	{
		public static void AddRange<T>(this BlockingCollection<T> t, IEnumerable<T> payloads)
		{
			foreach (var p in payloads)
			{
				t.Add(p);
			}
		}

		public static IEnumerable<T> TakeBatch<T>(this BlockingCollection<T> t, int count)
		{
			if (count == 0)
			{
				return new T[0];
			}

			var result = new List<T>();

			// Take blocks until an item is available, so this returns only after count items are
			// removed.
			for (var i = 0; i < count; i++)
			{
				result.Add(t.Take());
			}

			return result;
		}

		public static void DrainAll<T>(this BlockingCollection<T> t)
		{
			// TryTake does not wait, so draining stops the first time the collection is empty.
			while (t.TryTake(out _))
			{
			}
		}
	}
}
