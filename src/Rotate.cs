/*
 * Spins the object about Z by 6 degrees per second per rotation-per-minute.
 */
using UnityEngine;

public class Rotate : MonoBehaviour {

	public float rotationsPerMinute;

	void Start () {
		
	}

	void Update () {
		this.transform.Rotate(0, 0, 6 * rotationsPerMinute * Time.deltaTime);
	}
}
