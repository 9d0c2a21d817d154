/*
 * Adds list and sequence helpers that use Unity's random generator for picking and shuffling, one
 * that finds the element with the largest key, and two that find the value nearest a target. The
 * two nearest helpers share one scan. It tracks the closest value on the requested side of the
 * target and also the most extreme value, which it returns when nothing qualifies.
 */
using System;
using System.Collections.Generic;

namespace BL
{
	/// <summary>
	/// リストの拡張
	/// </summary>
	public static class CollectionExtentions
	{
		/// <summary>
		/// ランダムに1つ返す
		/// </summary>
		public static T GetAtRandom<T>(this IList<T> self)
		{
			// Unity's integer Range excludes the upper bound, so the index stays below Count; an
			// empty list gives index 0 and the lookup fails.
			return self[UnityEngine.Random.Range(0, self.Count)];
		}

		/// <summary>
		/// 並びをランダムに入れ替える
		/// </summary>
		public static void Shuffle<T>(this IList<T> self)
		{
			// Fisher–Yates: each position from the end swaps with a random index up to and
			// including itself, hence i + 1.
			for (int i = self.Count - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				T tmp = self[i];
				self[i] = self[j];
				self[j] = tmp;
			}
		}

		/// <summary>
		/// 値が最大の要素を返す(空ならdefault)
		/// </summary>
		public static T MaxBy<T, TKey>(this IEnumerable<T> self, Func<T, TKey> selector)
		{
			Comparer<TKey> comparer = Comparer<TKey>.Default;
			T max = default(T);
			TKey maxKey = default(TKey);
			bool first = true;
			foreach (T elem in self)
			{
				TKey key = selector(elem);
				// A strict greater-than keeps the first of several equal keys.
				if (first || comparer.Compare(key, maxKey) > 0)
				{
					max = elem;
					maxKey = key;
					first = false;
				}
			}
			return max;
		}

		/// <summary>
		/// target以上で最も近い値を返す(無ければ最大値、空なら0)
		/// </summary>
		public static int NearestOrMore<T>(this IEnumerable<T> self, int target, Func<T, int> selector)
		{
			return Nearest(self, target, selector, 1);
		}

		/// <summary>
		/// target以下で最も近い値を返す(無ければ最小値、空なら0)
		/// </summary>
		public static int NearestOrLess<T>(this IEnumerable<T> self, int target, Func<T, int> selector)
		{
			return Nearest(self, target, selector, -1);
		}

		// direction 1: target以上、-1: target以下。該当が無ければその向きで最も遠い値
		private static int Nearest<T>(IEnumerable<T> self, int target, Func<T, int> selector, int direction)
		{
			bool found = false;
			int nearest = 0;
			bool any = false;
			int farthest = 0;
			foreach (T elem in self)
			{
				int value = selector(elem);
				// Multiplying by direction flips the comparison: with 1 the fallback becomes the
				// largest value, with -1 the smallest.
				if (!any || (value - farthest) * direction > 0)
				{
					farthest = value;
				}
				any = true;
				// Example with values 3, 7, 10, target 5, direction 1: 3 fails, 7 qualifies, 10 is
				// not nearer, so 7 is returned; with target 11 nothing qualifies and the fallback
				// 10 is returned.
				if ((value - target) * direction >= 0 && (!found || (nearest - value) * direction > 0))
				{
					nearest = value;
					found = true;
				}
			}
			return found ? nearest : farthest;
		}
	}
}
