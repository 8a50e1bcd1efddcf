/*
 * Reports whether any element's runtime type equals the given type exactly; nulls are skipped,
 * subtypes don't count, and the scan stops at the first hit.
 */
namespace MivaDex.VelvoRia.Internal.Extensions
{
	using System;
	using System.Collections.Generic;

	internal static class EnumerableExtensions
	{
		public static bool ContainsType<T>(this IEnumerable<T> target, Type type)
		{
			var objects = false;

			foreach (var item in target)
			{
				if (ReferenceEquals(item, null) || item.GetType() != type)
				{
					continue;
				}

				objects = true;

				break;
			}

			return objects;
		}
	}
}
