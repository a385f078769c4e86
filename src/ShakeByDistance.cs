using UnityEngine;

public class ShakeByDistance : MonoBehaviour {

	public GameObject Player;

	public float Distance = 10f;

	private EZCameraShake.CameraShakeInstance _shakeInstance;

	// Use this for initialization
	void Start () {
		_shakeInstance =  EZCameraShake.CameraShaker.Instance.StartShake(2f, 14, 0);
	}
	
	// Update is called once per frame
	void Update () {
		float distance = Vector3.Distance(this.Player.transform.position, transform.position);
		// Strength falls linearly with distance: 1 on top of the object and 0 at Distance or
		// beyond, so 5 of 10 gives 0.5.
		_shakeInstance.ScaleMagnitude = 1f - Mathf.Clamp01(distance / Distance);
	}
	
}
