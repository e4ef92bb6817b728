/*
 * Moves the cloud right at speed units per second and wraps it back to x = -15 once its x minus
 * its rendered width passes 4.5.
 */
using UnityEngine;

public class CloudController : MonoBehaviour {
	public float speed;
	private float width;

	private void Start () {
		width = this.GetComponent<Renderer> ().bounds.size.x;
	}

	private void Update () {
		transform.Translate(Vector2.right * speed * Time.deltaTime);

		if (transform.position.x - width > 4.5f) {
			transform.position = new Vector2(-15, transform.position.y);
		}
	}
}
