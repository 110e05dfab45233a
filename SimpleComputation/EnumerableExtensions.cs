/*
 * Calls an action on each item in order, so handlers run in the order they were added.
 */
using System;
using System.Collections.Generic;

namespace SimpleComputation {
	public static class EnumerableExtensions {
		public static void Run<T>(this IEnumerable<T> items, Action<T> action) {
			foreach (var item in items)
				action(item);
		}
	}
}
