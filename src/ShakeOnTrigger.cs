/*
 * Keeps one long-lived camera shake that is driven by trigger contact: it fades in over 1 s when a
 * Player-tagged collider enters and fades out over 3 s when it leaves.
 */
using UnityEngine;

public class ShakeOnTrigger : MonoBehaviour
{

	private EZCameraShake.CameraShakeInstance _shakeInstance;

	// Use this for initialization
	void Start () {
		_shakeInstance = EZCameraShake.CameraShaker.Instance.StartShake(2f, 15, 2f);
		_shakeInstance.StartFadeOut(0f);
		// With this off, the instance is kept after fading out, so later fade-ins can reuse it.
		_shakeInstance.DeleteOnInactive = false;
	}

	void OnTriggerEnter(Collider c)
	{
		if (c.CompareTag("Player"))
			_shakeInstance.StartFadeIn(1);
	}
	
	void OnTriggerExit(Collider c)
	{
		if (c.CompareTag("Player"))
			_shakeInstance.StartFadeOut(3);
	}
	
}
