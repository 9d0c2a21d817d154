/*
 * Fills the name input with a fixed preset name when the object starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputUserName : MonoBehaviour
{
	[SerializeField]
	private InputField username;

    private void Start()
    {
        username.text = "三府流名 エイジ";
    }
}
