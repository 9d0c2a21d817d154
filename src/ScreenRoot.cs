using UnityEngine;

public class ScreenRoot : SingletonMonoBehaviour<ScreenRoot>
{
    [SerializeField]
    public Transform baseTransform;
    [SerializeField]
    public Transform modalTransform;
    [SerializeField]
    public Transform battleTopTransform;
    [SerializeField]
    public Transform battleMiddleTransform;


    // Screen生成メゾット
    public Type Create<Type>(Type prefabModel, Transform parentTransform = null) where Type : MonoBehaviour
    {
        var buf = Instantiate<Type>(prefabModel);
        // Without an explicit parent, the screen goes under baseTransform at local origin.
        // In both cases the screen then takes the prefab's local scale.
        if (parentTransform == null)
        {
            buf.transform.SetParent(baseTransform);
            buf.transform.localPosition = Vector3.zero;
            buf.transform.localScale = Vector3.one;
        }
        else
        {
            buf.transform.SetParent(parentTransform);
        }
        buf.transform.localScale = prefabModel.transform.localScale;
        return buf;
    }
}
