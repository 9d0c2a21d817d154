using System;

/// <summary>
/// ログ(UnityEngine.Debugに渡し、デバッグ画面用にLogsにも残す)
/// </summary>
public static class Debug
{
	/// <summary>
	/// Never cleared here, so it grows with every logged message.
	/// </summary>
	public static string Logs = string.Empty;

	public static void Log(object message)
	{
		Logs += message + "\n";
		UnityEngine.Debug.Log(message);
	}

	public static void LogWarning(object message)
	{
		Logs += message + "\n";
		UnityEngine.Debug.LogWarning(message);
	}

	public static void LogError(object message)
	{
		Logs += message + "\n";
		UnityEngine.Debug.LogError(message);
	}

	public static void LogFormat(string format, params object[] args)
	{
		// Goes through Log so the formatted text is also kept in Logs.
		Log(string.Format(format, args));
	}

	public static void LogException(Exception exception)
	{
		LogError(exception);
	}
}
