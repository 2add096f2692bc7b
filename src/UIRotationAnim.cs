/*
 * Spins the object about z, accumulating master-clock time scaled by speed.
 */
using UnityEngine;

public class UIRotationAnim : MonoBehaviour {

	public bool clockwise = true;
	protected float clockwiseFactor = -1;
	public float speed = 15;

	protected float zRotation = 0;

	void Awake() {
		// clockwise is read only here, so changing it later has no effect.
		clockwiseFactor = clockwise ? -1 : 1;
	}
	
	// Update is called once per frame
	void Update () {
		float dt = TimeManager.Instance.MasterSource.DeltaTime;
		
		zRotation += dt*clockwiseFactor;
		
		transform.eulerAngles = Vector3.forward * zRotation * speed;
	}
}
