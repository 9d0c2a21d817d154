/*
 * Each frame, the skip toggle is interactable only while the current page allows skipping. The
 * engine is looked up in the scene when none is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using Utage;

[AddComponentMenu("Utage/TemplateUI/SkipButtonState")]
public class UtageUguiSkipButtonState : MonoBehaviour
{
    [SerializeField]
    Utage.AdvEngine engine;
    public Utage.AdvEngine Engine
    {
        get { return engine ?? (engine = GameObject.FindObjectOfType<Utage.AdvEngine>()); }
    }

	public Toggle target;

	void Update()
	{
		if(target == null) return;
		target.interactable = Engine.Page.EnableSkip();
	}
}
