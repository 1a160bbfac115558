/*
 * Component holding an inspector-assigned UnityEvent, fired whenever OnCallback is called.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayableCallBack : MonoBehaviour
{
	public UnityEvent unityEvent;

	public void OnCallback()
	{
		unityEvent.Invoke();
	}
}
