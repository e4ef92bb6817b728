/*
 * Removes this camera's object at Start whenever a GameController instance already exists.
 */
using UnityEngine;

public class LevelCamera : MonoBehaviour {
	void Start () {
		if (GameController.instance != null) {
			Destroy(this.gameObject);
		}
	}
}
