namespace BL
{
	/// <summary>
	/// ガチャ結果の種類
	/// </summary>
	public enum GACHATYPE
	{
	}
}
