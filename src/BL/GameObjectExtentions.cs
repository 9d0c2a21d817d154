/*
 * Adds GameObject helpers that either forward to Transform and Utility methods or walk the
 * children directly. SetActiveChildren touches only direct children, while SetLayer recurses
 * through the whole hierarchy.
 */
using UnityEngine;

namespace BL
{
	/// <summary>
	/// GameObjectの拡張
	/// </summary>
	public static class GameObjectExtentions
	{
		/// <summary>
		/// 子を全て削除する
		/// </summary>
		public static void DestroyChildren(this GameObject self)
		{
			self.transform.DestroyChildren();
		}

		/// <summary>
		/// 子の表示を全て切り替える
		/// </summary>
		public static void SetActiveChildren(this GameObject self, bool active)
		{
			// Only direct children are switched; grandchildren keep their own active flags.
			Transform transform = self.transform;
			for (int i = 0; i < transform.childCount; i++)
			{
				transform.GetChild(i).gameObject.SetActive(active);
			}
		}

		/// <summary>
		/// 子も含めてレイヤーを設定する
		/// </summary>
		public static void SetLayer(this GameObject self, int layer)
		{
			self.layer = layer;
			Transform transform = self.transform;
			for (int i = 0; i < transform.childCount; i++)
			{
				// Recursion sets the layer on every descendant, one call per object in the
				// hierarchy.
				transform.GetChild(i).gameObject.SetLayer(layer);
			}
		}

		/// <summary>
		/// 親の下に生成する(Utility.Instantiateと同じ)
		/// </summary>
		public static GameObject Instantiate(this GameObject self, Transform parent, bool active)
		{
			return Utility.Instantiate(self, parent, active);
		}
	}
}
