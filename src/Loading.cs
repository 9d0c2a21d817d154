using UnityEngine;
using System.Collections;

using DG.Tweening;

/// <summary>
/// Shows a spinning Loading indicator. StartView places and shows it and, by default, hides it
/// again after 3 seconds; EndView fades it out over 0.25 seconds and then deactivates it. While the
/// object is active, a coroutine rotates the spinner and animates the trailing dots.
/// </summary>
public class Loading : MonoBehaviour
{
	[SerializeField] GameObject indicator;
	[SerializeField] UnityEngine.UI.Text loading;
	[SerializeField] RectTransform guideTransform;
	[SerializeField] CanvasGroup group;
	
	IndicatorType indicatorType;

	public enum IndicatorType
	{
		None = 0,
		Center,
		Side,
	}
	IEnumerator indicatorRotation()
	{
		// dot starts at 6, so the first tick sets 7 and shows three dots; it then cycles 0 to 7
		// every 0.1 seconds and shows dot / 2 dots, so each count holds for two ticks.
		int dot = 6;
		while (true)
		{
			yield return new WaitForSeconds(0.1f);

			var vec = indicator.transform.localRotation.eulerAngles;
			vec.z = (vec.z - 30) % 360;
			indicator.transform.localRotation = Quaternion.Euler(vec.x, vec.y, vec.z);

			dot = (dot + 1) % 8;

			string text = "Loading";

			for (int i = 0; i < dot / 2; i++)
			{
				text += ".";
			}

			loading.text = text;
		}
	}
	
	void OnEnable()
	{
		// The rotation stops with the object, so it starts again each time the indicator is shown.
		StartCoroutine(indicatorRotation());
	}

	public void EndView()
	{
		Debug.Log ("EndView");
		// 表示していないときは演出を送らない
		if(gameObject.activeSelf)
		{
			DOTween.Pause(this);

			DOTween.To(() => group.alpha, x => fadeUpdate(x), 0f, 0.25f).OnComplete( fadeComplete ).SetEase(Ease.InOutSine);
		}
	}
	
	public void StartView(IndicatorType type = IndicatorType.Side, bool autoEnd = true)
	{
		indicatorType = type;
		
		SetIndicatorPosition(indicatorType);

		switch(indicatorType)
		{
			// None changes neither visibility nor alpha, but autoEnd still schedules the hide.
			case IndicatorType.None:
				break;
			case IndicatorType.Center:
			case IndicatorType.Side:
			{
				Debug.Log("インジケータ開始");
				gameObject.SetActive(true);
				group.alpha = 1;
			}
			break;
		}

		if( autoEnd ) EndViewByTime();
	}

	void fadeUpdate(float value)
	{
		group.alpha = value;
	}

	void fadeComplete()
	{
		gameObject.SetActive(false);
	}

	public void SetIndicatorPosition(IndicatorType type)
	{
		if (type == IndicatorType.Side)
		{
			guideTransform.localPosition = new Vector3( 200.0f, -300.0f, 0.0f );
		}
		else if (type == IndicatorType.Center)
		{
			guideTransform.localPosition = Vector3.zero;
		}
	}

	void EndViewByTime()
	{
		int temp = 0;
		// A throwaway 3-second tween serves as a timer; when it ends, the object is deactivated
		// without the fade.
		DOTween.To(() => temp, x => temp = x, 1, 3f).OnComplete(
			() => 
			{
				if( gameObject.activeSelf )
			 	{
			   		gameObject.SetActive(false);
			  	}
		   	
			}
		);
	}
}
