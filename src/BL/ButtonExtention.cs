/*
 * Adds a long-press event to the Unity UI button. Pointer down starts a timer only while the
 * button is interactable, and pointer up or exit cancels it. Each frame, Update adds time and
 * fires the event once the half-second threshold is reached.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BL
{
	/// <summary>
	/// 長押しのできるボタン
	/// </summary>
	public class ButtonExtention : Button, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
	{
		// 長押しと判定する秒数
		private const float LONG_PRESS_TIME = 0.5f;

		public UnityEvent onLongPress = new UnityEvent();

		private bool isPressing = false;
		private float pressTime = 0f;

		public void SetInteractable(bool _interactable)
		{
			interactable = _interactable;
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			isPressing = interactable;
			pressTime = 0f;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			isPressing = false;
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			isPressing = false;
		}

		void Update()
		{
			if (!isPressing)
			{
				return;
			}
			// Unscaled time keeps the threshold working even when the time scale is zero.
			pressTime += Time.unscaledDeltaTime;
			if (pressTime >= LONG_PRESS_TIME)
			{
				// The flag is cleared before invoking, so one press fires the event at most once.
				isPressing = false;
				onLongPress.Invoke();
			}
		}
	}
}
