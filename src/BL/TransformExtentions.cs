using UnityEngine;

namespace BL
{
	/// <summary>
	/// Transformの拡張
	/// </summary>
	public static class TransformExtentions
	{
		/// <summary>
		/// 子を全て削除する
		/// </summary>
		public static void DestroyChildren(this Transform self)
		{
			// Runs from the last child down, so every index stays valid while the children are
			// destroyed.
			for (int i = self.childCount - 1; i >= 0; i--)
			{
				Object.Destroy(self.GetChild(i).gameObject);
			}
		}

		public static void SetLocalPosX(this Transform self, float x)
		{
			// localPosition is a struct copy, so it must be set back whole.
			Vector3 pos = self.localPosition;
			pos.x = x;
			self.localPosition = pos;
		}

		public static void SetLocalPosY(this Transform self, float y)
		{
			Vector3 pos = self.localPosition;
			pos.y = y;
			self.localPosition = pos;
		}

		public static void SetPosY(this Transform self, float y)
		{
			Vector3 pos = self.position;
			pos.y = y;
			self.position = pos;
		}
	}
}
