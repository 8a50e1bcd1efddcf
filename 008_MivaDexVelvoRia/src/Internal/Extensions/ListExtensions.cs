/*
 * Queue- and stack-style helpers that read items of an IList and remove them in place at its front
 * or back.
 */
namespace MivaDex.VelvoRia.Internal.Extensions
{
	using System.Collections.Generic;

	internal static class ListExtensions
	{
		public static T PopFirst<T>(this IList<T> l)
		{
			var result = l[0];

			l.RemoveFirst();

			return result;
		}

		public static T[] PopMany<T>(this IList<T> l, int j)
		{
			var result = new List<T>();
			for (var i = 0; i < j; i++)
			{
				// Removes j items from the front in list order; if the list runs out, the throw
				// comes after the earlier items are already gone.
				result.Add(l.PopFirst());
			}

			return result.ToArray();
		}

		public static void RemoveFirst<T>(this IList<T> l) => l.RemoveAt(0);

		public static void RemoveLast<T>(this IList<T> l) => l.RemoveAt(l.Count - 1);

		public static T PeekLast<T>(this IList<T> l) => l[l.Count - 1];

		public static void ReplaceAt<T>(this IList<T> l, int index, T newValue)
		{
			l.RemoveAt(index);
			l.Insert(index, newValue);
		}
	}
}
