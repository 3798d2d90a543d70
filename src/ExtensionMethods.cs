/*
 * Adds a LINQ-style Except that drops items of one sequence whose key appears among the keys of a
 * second sequence of another type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace MediaIntegration
{
	public static class ExtensionMethods
	{
		public static IEnumerable<TA> Except<TA, TB, TK>(this IEnumerable<TA> a, IEnumerable<TB> b, Func<TA, TK> select_key_a, Func<TB, TK> select_key_b, IEqualityComparer<TK> comparer = null)
		{
			return a.Where(a_item => !b.Select(select_key_b).Contains(select_key_a(a_item), comparer));
		}
	}
}
