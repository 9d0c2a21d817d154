// Stand-in for the Unity engine's JNI bridge (UnityEngine.AndroidJavaClass/AndroidJavaObject): there is
// no Java VM, so every call is logged and answers a default value; the few device facts the game reads
// answer from this machine (StatFs free space of the path, android_id, directory paths).
using System;
using System.IO;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        readonly string m_Class;
        readonly object[] m_Args;
        public AndroidJavaObject(string className, params object[] args) { m_Class = className; m_Args = args ?? new object[0]; Debug.Log("[JNI] new " + className); }

        /// <summary>
        /// Unlike Unity, which calls Java through JNI, this stub logs and makes up the result:
        /// StatFs block counts from this machine's free space at 4096 bytes a block, android_id
        /// from SystemInfo, paths from persistentDataPath, else a new object, empty string or
        /// default.
        /// </summary>
        protected static T Answer<T>(string cls, string method, object[] args, object[] ctorArgs)
        {
            Debug.Log("[JNI] " + cls + "." + method + "(" + string.Join(", ", args ?? new object[0]) + ")");
            object r = null;
            if (cls == "android.os.StatFs")
            {
                long free = 1L << 34;
                try { var path = ctorArgs.Length > 0 ? ctorArgs[0] as string : null; if (path != null) free = new DriveInfo(Path.GetFullPath(path)).AvailableFreeSpace; } catch (Exception) { }
                if (method == "getBlockSizeLong" || method == "getBlockSize") r = 4096L;
                else if (method.StartsWith("getAvailableBlocks") || method.StartsWith("getFreeBlocks")) r = free / 4096;
            }
            else if (method == "getString" && args.Length > 1 && (args[1] as string) == "android_id") r = SystemInfo.deviceUniqueIdentifier;
            else if (method == "getCanonicalPath" || method == "getAbsolutePath") r = Application.persistentDataPath;
            if (r == null && typeof(T) == typeof(AndroidJavaObject)) r = new AndroidJavaObject(method);
            if (r == null && typeof(T) == typeof(string)) r = "";
            if (r == null) return default(T);
            return (T)Convert.ChangeType(r, typeof(T) == typeof(AndroidJavaObject) ? r.GetType() : typeof(T));
        }

        public void Call(string methodName, params object[] args) => Answer<object>(m_Class, methodName, args, m_Args);
        public T Call<T>(string methodName, params object[] args) => Answer<T>(m_Class, methodName, args, m_Args);
        public void CallStatic(string methodName, params object[] args) => Answer<object>(m_Class, methodName, args, m_Args);
        public T CallStatic<T>(string methodName, params object[] args) => Answer<T>(m_Class, methodName, args, m_Args);
        public T Get<T>(string fieldName) => Answer<T>(m_Class, fieldName, null, m_Args);
        public T GetStatic<T>(string fieldName) => Answer<T>(m_Class, fieldName, null, m_Args);
        public void Set<T>(string fieldName, T val) => Debug.Log("[JNI] set " + m_Class + "." + fieldName);
        public void SetStatic<T>(string fieldName, T val) => Debug.Log("[JNI] set " + m_Class + "." + fieldName);
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
