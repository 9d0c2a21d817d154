/*
 * Gives each MonoBehaviour subclass T one static instance. Awake registers the first component and
 * destroys later duplicates, and the getter searches the loaded scene when none has registered
 * yet.
 */
using UnityEngine;

/// <summary>
/// その他のクラスからinstanceを呼ぶ場合、buildして使う場合は事前にシーンにアタッチして利用するか、動的にアタッチしてください
/// SingletonMonoBehaviourクラスは、一つのスクリプトから参照できるもので、続けて扱うもの
/// </summary>
/// <typeparam name="T"></typeparam>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T: SingletonMonoBehaviour<T>
{
    protected static T mInstance;

    public static T instance
    {
        get {
            if (mInstance == null)
            {
                // FindObjectOfType returns null when no such object is found, so the getter can
                // still return null after the warning.
                mInstance = (T)FindObjectOfType(typeof(T));
                if(mInstance == null)
                {
                    Debug.LogWarning(typeof(T) + "is nothing");
                }
            }
            return mInstance;
        }
    }

    protected void Awake()
    {
        checkInstance();
    }

    protected bool checkInstance()
    {
        if (mInstance == null)
        {
            mInstance = (T)this;
            return true;
        }
        else if(mInstance == this)
        {
            return true;
        }
        // Destroys only the duplicate component, not its GameObject, and returns false so the
        // caller can skip its own setup.
        Destroy(this);
        return false;
    }
}
