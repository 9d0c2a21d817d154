namespace BL
{
	/// <summary>
	/// チュートリアルの段階(TutorialManager.Typeの番号)
	/// </summary>
	public enum TutorialStep
	{
		GachaIsOver = 9,
	}
}
