/*
 * Pressing left Shift fires one camera shake using the inspector magnitude, roughness and fade-out
 * time, with no fade-in.
 */
using UnityEngine;

public class ShakeOnKeyPress : MonoBehaviour
{

	public float Magnitude = 2f;
	public float Roughness = 10f;
	public float FadeOutTime = 5f;
	
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.LeftShift))
		{
			EZCameraShake.CameraShaker.Instance.ShakeOnce(Magnitude, Roughness, 0, FadeOutTime);
		}
	}

}
