using UnityEngine;

/// <summary>
/// 横ページ送りのスクロール
/// </summary>
public class ScrollSnapSelector : MonoBehaviour
{
	// ページ数
	public int horizontalPages = 1;
	// 表示中のページ
	public int hIndex = 0;

	/// <summary>
	/// 表示中のページをページ数に収める
	/// </summary>
	public void CheckhIndex()
	{
		if (hIndex >= horizontalPages)
		{
			hIndex = horizontalPages - 1;
		}
		if (hIndex < 0)
		{
			hIndex = 0;
		}
	}
}
