/*
 * Helpers over flat and jagged arrays: emptiness test, appending, cutting out a slice, flattening
 * by rows or by columns, cropping and display formatting. None of them writes into its input
 * array.
 */
namespace MivaDex.VelvoRia.Internal.Extensions
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	internal static class ArrayExtensions
	{
		public static bool IsEmpty<T>(this T[] target) => target == null || target.Length == 0;

		public static IEnumerable<T> ConcatElement<T>(this T[] target, T valueToAppend) => target.Concat(new[] { valueToAppend });

		/// <summary>
		/// Take and Skip clamp out-of-range counts: {a,b,c,d,e} with start 1 and size 2 keeps {a}
		/// and {d,e}, giving {a,d,e}.
		/// </summary>
		public static IEnumerable<T> RemoveRange<T>(this T[] target, int start, int size)
		{
			var l = new List<T>();

			l.AddRange(target.Take(start));
			l.AddRange(target.Skip(start + size));

			return l;
		}

		public static T[] Flatten<T>(this T[][] target) => target.SelectMany(_ => _).Select(_ => _).ToArray();

		public static T[] FlattenColumnMajor<T>(this T[][] target)
		{
			var rows    = target.Length;
			if (rows == 0)
			{
				return Array.Empty<T>();
			}
			var columns = target[0].Length;
			var result  = new T[columns * rows];

			for (var c = 0; c < columns; c++)
			{
				for (var r = 0; r < rows; r++)
				{
					// Columns are laid out one after another, and the column count comes from row
					// 0: rows {1,2,3} and {4,5,6} give {1,4,2,5,3,6}.
					result[(rows * c) + r] = target[r][c];
				}
			}

			return result;
		}

		/// <summary>
		/// target needs at least rows rows of at least columns items each, or indexing throws.
		/// </summary>
		public static T[][] ResizeRows<T>(this T[][] target, int columns, int rows)
		{
			var result = new T[rows][];

			for (var row = 0; row < result.Length; row++)
			{
				result[row] = new T[columns];

				for (var column = 0; column < columns; column++)
				{
					result[row][column] = target[row][column];
				}
			}

			return result;
		}

		public static T[][] Append<T>(this T[][] array, T[] input) => new List<T[]>(array) { input }.ToArray();

		public static string ToDisplayString<T>(this T[] target) => "{ " + string.Join(", ", target) + " }";
	}
}
