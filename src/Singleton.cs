/// <summary>
/// 注意<T>はクラスでなければならない　new()はアクセスの都度、インスタンスを生成することがないように防止する
/// </summary>
public class Singleton<T> where T:class,new()
{
    /// <summary>
    /// 呼ぶ都度、インスタンスを生成しないように、protectedを設定する
    /// </summary>
    protected Singleton()
    {
    }

    /// <summary>
    /// マルチスレッドでの初期化の不具合を防ぐために、volatileを付ける
    /// </summary>
    private static volatile T mInstance = null;

    /// <summary>
    /// Each closed generic type has its own static fields, so Singleton&lt;A&gt; and
    /// Singleton&lt;B&gt; use separate lock objects and instances.
    /// </summary>
    private static object mSyncObj = new object();

    /// <summary>
    /// staticはシングルトン
    /// </summary>
    public static T instance
    {
        get
        {
            // Checked outside the lock so later reads skip locking, and again inside so two racing
            // threads create only one T.
            if (mInstance == null)
            {
                lock (mSyncObj)
                {
                    //すでにstaticなものがあれば生成しない 入れ替えは別に定義する
                    if(mInstance == null)
                        mInstance = new T();
                }
            }
            return mInstance;
        }
    }

    /// <summary>
    /// Swaps the instance without taking the lock; passing null makes the next instance read create
    /// a new T.
    /// </summary>
    public static void Replace(T replace)
    {
        mInstance = replace;
    }
}
