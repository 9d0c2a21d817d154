/*
 * Wraps calls into the current Android activity through Unity's JNI helpers for permission checks
 * and requests, app storage paths, toast messages and checking whether another package can be
 * launched. The UnityPlayer class and its currentActivity are fetched lazily and cached in static
 * fields for every later call. Most of these helpers first ask the activity for its SDK level and
 * return a fixed answer below 23.
 */
using UnityEngine;
using System;

public class NativeBridge
{
    static AndroidJavaClass m_class = null;
    static AndroidJavaObject m_plugin;

    static AndroidJavaClass nativeClass{
        get {
            // Created once and kept for the process; AndroidJavaClass works only on an Android
            // device.
            if (m_class == null) {
                m_class = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            }
            return m_class;
        }
    }

    static AndroidJavaObject javaObject{
        get {
            if (m_plugin == null) {
                m_plugin = nativeClass.GetStatic<AndroidJavaObject>("currentActivity");
            }
            return m_plugin;
        }
    }
    
    // 指定されたパーミッションが利用できるかを返す
    // 指定したパーミッションが必要を満たしていればtrue
    public static bool isSelfPermission(string str) {

        // Below SDK 23 every permission counts as granted without asking the activity.
        if (javaObject.Call<int>("GetVersionSdkInt") < 23) {
            return true;
        }

        return javaObject.Call<bool>("isSelfPermission", str);
    }


    // パーミッションの取得をリクエスト
    public static void requestPermissions(string str, int reqNum) {

        if (javaObject.Call<int>("GetVersionSdkInt") < 23) {
            return;
        }

        javaObject.Call("requestPermissions", str, reqNum);
    }


    public static bool isPermissionWindowEnable() {

        // Below SDK 23 this reports false, while GetPermissionResult reports true there.
        if (javaObject.Call<int>("GetVersionSdkInt") < 23) {
            return false;
        }

        return javaObject.Call<bool>("isPermissionWindowEnable");
    }


    public static bool GetPermissionResult() {

        if (javaObject.Call<int>("GetVersionSdkInt") < 23) {
            return true;
        }

        return javaObject.Call<bool>("GetPermissionResult");
    }

    // internal android.content.Context.getFilesDir()
    public static string GetFilesDir() {
        // The using blocks release the Java File reference once its canonical path is read.
        using (var fileSystemDir = javaObject.Call<AndroidJavaObject>("getFilesDir"))
        {
            return fileSystemDir.Call<string>("getCanonicalPath");
        }
    }

    public static string GetExternalFilesDirs() {

        // Below SDK 23 Unity's persistentDataPath is returned; otherwise null asks for the app's
        // top-level external files directory.
        if (javaObject.Call<int>("GetVersionSdkInt") < 23) {
            return Application.persistentDataPath;
        }
        // android.content.Context.getExternalFilesDir()
        using (var externalDir = javaObject.Call<AndroidJavaObject>("getExternalFilesDir", null))
        {
            return externalDir.Call<string>("getCanonicalPath");
        }
    }



// Java側で表示
    public static void SetToast(string text)
    {
        // The context is fetched on the calling thread and captured by the lambda.
        AndroidJavaObject context = javaObject.Call<AndroidJavaObject>("getApplicationContext");

        // Javaの方でLooperしないとThreadが停止しちゃう
        javaObject.Call("runOnUiThread", new AndroidJavaRunnable(() => {
            // The toast is built and shown inside the Runnable, which runs on the activity's UI
            // thread.
            AndroidJavaClass Toast = new AndroidJavaClass("android.widget.Toast");

            AndroidJavaObject toast =
                Toast.CallStatic<AndroidJavaObject>("makeText", context, text, Toast.GetStatic<int>("LENGTH_SHORT"));
            toast.Call("show");
        }));
    }

    /// <summary>
    /// パッケージのインストールチェック
    /// </summary>
    /// <param name="packageName">パッケージ名文字列</param>
    /// <returns>指定のパッケージがインストールされていればtrueが返ります</returns>
	public static bool CheckInstalledPackage(string packageName){
		var flg = false;
        using (var packageManager = javaObject.Call<AndroidJavaObject>("getPackageManager")){
			try  {
				// getLaunchIntentForPackage returns null for a package that is not installed or
				// has no launch activity, so only a non-null intent gives true, and any exception
				// gives false.
				using (var packageInfo = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", packageName)){if(packageInfo != null){flg = true;}}
			} catch (System.Exception) {
				flg = false;
			}
        }
		return flg;
	}

}
