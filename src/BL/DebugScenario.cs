namespace BL
{
	/// <summary>
	/// デバッグ用シナリオ(Resources/OtherData/DebugScenarioの1行)
	/// </summary>
	public class DebugScenario
	{
		public int type;
	}
}
