/*
 * Provides list helpers: resizing, swapping contents, building lists that are filled or nested,
 * turning 2D arrays into lists of rows, and taking the next id as count plus one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrateVik.Core
{
	public static class VectorExtensions
	{
		public static void Resize<T>(this List<T> list, int newSize, T value = default(T))
		{
			// Shrinking drops items from the end; growing appends value, so [1,2,3] resized to 5
			// with 0 gives [1,2,3,0,0].
			if (list.Count > newSize)
				list.RemoveRange(newSize, list.Count - newSize);
			else if (list.Count < newSize)
			{
				for (var i = list.Count; i < newSize; i++)
				{
					list.Add(value);
				}
			}
		}

		public static void Swap<T>(this List<T> list1, List<T> list2)
		{
			// Only the elements are exchanged, through a temporary copy; both list objects keep
			// their identity.
			var lstTemp = new List<T>(list1);
			list1.Clear();
			list1.AddRange(list2);
			list2.Clear();
			list2.AddRange(lstTemp);
		}

		/// <summary>
		/// Returns a one dimensional list with size and all items initialized with the given value
		/// </summary>
		public static List<T> InitializedList<T>(int size, T value)
		{
			var list = new List<T>();
			// A size of zero or less yields an empty list.
			for (var i = 1; i <= size; i++)
			{
				list.Add(value);
			}
			return list;
		}

		public static List<List<T>> NestedList<T>(int outerSize, int innerSize)
		{
			var result = new List<List<T>>();
			for (var i = 1; i <= outerSize; i++)
			{
				// Here innerSize only sets capacity, so each inner list starts with no items.
				result.Add(new List<T>(innerSize));
			}
			return result;
		}

		public static List<List<T>> NestedList<T>(int outerSize, int innerSize, T value)
		{
			var result = new List<List<T>>();
			for (var i = 1; i <= outerSize; i++)
			{
				// Each row is a separate list, so changing one row leaves the others untouched.
				result.Add(InitializedList(innerSize, value));
			}
			return result;
		}

		public static List<List<T>> ToList<T>(this T[,] source)
		{
			var result = new List<List<T>>();
			// Dimension 0 gives the rows and dimension 1 the columns, so a 2x3 array becomes two
			// lists of three.
			var rowSize = source.GetLength(0);
			var colSize = source.GetLength(1);
			for (var row = 0; row < rowSize; row++)
			{
				var rowList = new List<T>();
				for (var col = 0; col < colSize; col++)
				{
					rowList.Add(source[row, col]);
				}
				result.Add(rowList);
			}
			return result;
		}

		public static int GetNextId<T>(this IEnumerable<T> source)
		{
			// Counts the items without reading existing ids: three items give 4 and null gives 1.
			return source != null ? source.Count() + 1 : 1;
		}
	}
}
