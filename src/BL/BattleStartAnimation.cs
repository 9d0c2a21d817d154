/*
 * Pauses or resumes this object's Animator by setting its playback speed.
 */
using UnityEngine;

namespace BL
{
	public class BattleStartAnimation : MonoBehaviour 
	{
		public void Stop()
		{
			this.GetComponent<Animator>().speed = 0.0f; 
		}
		public void Play()
		{
			this.GetComponent<Animator>().speed = 1.0f; 
		}
	}
}
