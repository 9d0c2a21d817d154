using UnityEngine;

/// <summary>
/// Has no behaviour; it only exists as an attachable component.
/// </summary>
public class BackGround : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
