using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using BL.MD;
using Ionic.Zlib;

/// <summary>
/// Empty component; Start and Update do nothing.
/// </summary>
public class InputButton : MonoBehaviour
{
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
