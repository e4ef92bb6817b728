/*
 * Reacts to a stone's 2D collisions by tag, sending each event to whichever mode controller is
 * active according to GameController's flags. The flags are checked in the order free, level,
 * challenge. Touching "Ground" destroys the stone and ends the game. Touching another stone or the
 * base updates the tower height, and in level and challenge modes it also checks the goal.
 */
using UnityEngine;

public class StoneController : MonoBehaviour 
{
	/// <summary>
	/// This stays false until the first stone or base contact, so the landing sound plays only once
	/// per stone.
	/// </summary>
	private bool isTouched;

	private AudioSource audioSource;

	void Start () 
	{
		isTouched = false;

		audioSource = GetComponent<AudioSource>();
	}

	void OnCollisionEnter2D(Collision2D col)
	{
		string collidedObjectTag = col.gameObject.tag;

		switch (collidedObjectTag)
		{
			case "Ground" : 
			{
				// The stone is destroyed before GameOver runs, so the controller's game-over
				// handling happens after the stone is gone.
				if (GameController.instance.isFreeMode)
				{
					FreeModeController.instance.DestroyStone(transform);
					FreeModeController.instance.GameOver();
				}
				else if (GameController.instance.isLevelMode)
				{
					LevelModeController.instance.DestroyStone(transform);
					LevelModeController.instance.GameOver();
				}
				else if (GameController.instance.isChallengeMode)
				{
					ChallengeModeController.instance.DestroyStone(transform);
					ChallengeModeController.instance.GameOver();
			}
				
				break;
			}
			case "Stone" : 
			case "Base" : 
			{
				if (GameController.instance.isFreeMode)
				{
					FreeModeController.instance.UpdateHeight(transform);
				}
				else if (GameController.instance.isLevelMode)
				{
					LevelModeController.instance.UpdateHeight(transform);
					LevelModeController.instance.GoalReached();
				}
				else if (GameController.instance.isChallengeMode)
				{
					ChallengeModeController.instance.UpdateHeight(transform);
					ChallengeModeController.instance.GoalReached();
				}

				// The height and goal checks above run on every contact, but only the first
				// contact plays the sound, and only when sound is on.
				if (!isTouched && SoundManager.instance.soundStatus)
				{
					audioSource.Play();
				}
				isTouched = true;

				break;
			}
			default : break;
		}
	}
}
