/*
 * Runs the free mode of the stone-stacking game: the clock starts at once, each Fire1 press spawns
 * the previewed stone frozen under the pointer, and releasing it hands the stone to 2D physics.
 * UpdateHeight counts a released stone when it reports in, re-enables placement, and updates the
 * camera target, best height above BaseGround and score. GameOver stops the clock, saves the run
 * and shows the game-over panel, unless a cooldown is active. StartCoolDown reverses a game over
 * and gives waitTime seconds during which further GameOver calls are ignored. Shared UI, pause and
 * camera references come from GameController.instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class FreeModeController : MonoBehaviour
{
	public Sprite[] StoneImages;
	public GameObject[] StonePrefabs;
	public Transform BaseGround;

	private GameObject currentStone;
	private GameObject currentStoneHold;
	private int nextStoneID;
	private bool isGameOver;
	private bool canInstantiate;
	/// <summary>
	/// True during the countdown started by StartCoolDown; GameOver does nothing while it is set.
	/// </summary>
	private bool coolingDown;
	/// <summary>
	/// Cooldown length in seconds, also used for the fill drain rate.
	/// </summary>
	private int waitTime = 10;

	private float highestStone;
	private float maxHeightReached;
	private int stoneCounter;
	private int scoreCounter;
	private float levelTimer;
	private float timerUpdate = 0.01f;
	private string niceTime;

	private GameController gameController;
	public static FreeModeController instance;

	void Start()
	{
		if (instance == null)
			instance = this;

		if (GameController.instance != null)
		{
			gameController = GameController.instance;
			GenerateNextStone();
		}

		initiateValues();
	}

	/// <summary>
	/// Resets the counters and HUD and starts the clock right away; unlike challenge mode there is
	/// no start panel.
	/// </summary>
	void initiateValues()
	{
		gameController.isGameOver = false;
		isGameOver = false;
		canInstantiate = true;
		coolingDown = false;
		stoneCounter = 0;
		scoreCounter = 0;
		highestStone = gameController.initialCameraHeight;
		maxHeightReached = 0f;

		gameController.FreeModeStoneCounter.text = "0";
		gameController.FreeModeHeightCounter.text = "0 m.";
		gameController.FreeModeScoreCounter.text = "0";
		ResetTimer();
		StartTimer();
	}

	void Update()
	{
		// Play runs whenever the game is neither over nor paused; either state sends the camera
		// back down in the else branch.
		if (!isGameOver && !gameController.isPaused)
		{
			bool isTapOverUI = false;
			if (Application.isEditor)
			{
				isTapOverUI = EventSystem.current.IsPointerOverGameObject();
			}
			else
			{
				isTapOverUI = EventSystem.current.IsPointerOverGameObject(0);
			}

			if (EventSystem.current.currentSelectedGameObject != null &&  EventSystem.current.currentSelectedGameObject.tag == "CoolDown") //prevent freemode cooldown buton
			{
				isTapOverUI = false;
			}

			if (Input.GetButtonDown("Fire1") && canInstantiate && !isTapOverUI)
			{
				Vector2 position = Camera.main.ScreenToWorldPoint(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
				currentStone = Instantiate(StonePrefabs[nextStoneID], new Vector2(position.x, position.y), Quaternion.identity);
				currentStone.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
				currentStone.GetComponent<Rigidbody2D>().isKinematic = true;
				currentStone.GetComponent<BoxCollider2D>().enabled = false;

				currentStoneHold = currentStone;
				GenerateNextStone();
			}

			if (currentStoneHold != null)
			{
				// Keeps the held stone 150 screen pixels above the pointer, at depth 1 from the
				// camera.
				currentStone.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y + 150, 1));
			}

			UpdateCameraPosition();

			if (coolingDown)
			{
				// Drains the bar by 1/waitTime per second, so a full bar empties in about 10
				// seconds; the drain stops while paused because it sits inside the play gate.
				gameController.FreeModeCoolDownFill.GetComponent<Image>().fillAmount -= 1.0f / waitTime * Time.deltaTime;
			}
		}
		else
		{
			ResetCameraPosition();
		}

		// Release drops the stone even while paused or over, since this check sits outside the
		// play gate.
		if (Input.GetButtonUp("Fire1") && currentStone != null)
		{
			currentStoneHold = null;
			canInstantiate = false;
			currentStone.GetComponent<Rigidbody2D>().isKinematic = false;
			currentStone.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
			currentStone.GetComponent<BoxCollider2D>().enabled = true;
		}

		UpdateHeightCounter();
	}

	public void GenerateNextStone()
	{
		nextStoneID = UnityEngine.Random.Range(0, StoneImages.Length);
		Image stoneImage = gameController.FreeModeStoneImage.GetComponent<Image>();
		Sprite sprite = StoneImages[nextStoneID];
		stoneImage.rectTransform.sizeDelta = new Vector2(sprite.rect.size.x / 5, sprite.rect.size.y / 5);
		stoneImage.sprite = sprite;
	}

	private void UpdateStoneCounter()
	{
		stoneCounter++;
		gameController.FreeModeStoneCounter.text = stoneCounter.ToString();
	}
	private void UpdateHeightCounter()
	{
		gameController.FreeModeHeightCounter.text = (int)maxHeightReached + " m.";
	}
	public void GameOver()
	{
		// Restored before the guard, so even a call ignored during cooldown allows the next stone.
		canInstantiate = true;
		if (!coolingDown && !isGameOver)
		{
			gameController.isGameOver = true;
			isGameOver = true;
			StopTimer();
			// Saved after StopTimer, so the stored time matches the moment of the game over.
			SaveFreeModeData();
			StartCoroutine(ShowGameOver());
		}

	}
	IEnumerator ShowGameOver()
    {
		yield return new WaitForSeconds(1f);
		gameController.GameOverPanel.gameObject.SetActive(true);
	}


	/// <summary>
	/// Counts the released stone once, then rebuilds the camera target from all Stone-tagged
	/// objects and raises the best height above BaseGround if this stone is higher.
	/// </summary>
	public void UpdateHeight(Transform stoneTransform)
	{
		if (stoneTransform.gameObject == currentStone)
		{
			UpdateStoneCounter();
			currentStone = null;
			canInstantiate = true;
		}


		highestStone = gameController.initialCameraHeight;
		GameObject[] allStones = GameObject.FindGameObjectsWithTag("Stone");

		foreach (GameObject stone in allStones)
		{
			if (stone.transform.position.y > highestStone && stone != currentStone)
				highestStone = stone.transform.position.y;
		}

		if (stoneTransform.position.y > maxHeightReached + BaseGround.position.y && stoneTransform.gameObject != currentStone)
		{
			maxHeightReached = stoneTransform.position.y - BaseGround.position.y;	
		}
		UpdateScore();
	}

	public void UpdateCameraPosition()
	{
		Transform cameraTransform = gameController.CameraTransform;
		Vector3 newCameraPosition = new Vector3(cameraTransform.position.x, highestStone, cameraTransform.position.z);
		cameraTransform.position = Vector3.Lerp(cameraTransform.position, newCameraPosition, Time.deltaTime);
	}
	public void ResetCameraPosition()
	{
		Transform cameraTransform = GameController.instance.CameraTransform;
		Vector3 newCameraPosition = new Vector3(cameraTransform.position.x, 0, cameraTransform.position.z);
		cameraTransform.position = Vector3.Lerp(cameraTransform.position, newCameraPosition, Time.deltaTime);
	}

	public void DestroyStone(Transform stone)
	{
		GameObject destructionPrefab = gameController.StoneDestruction;
		// The effect spawns at the stone's position; sound failures are only logged, and the
		// effect is removed two seconds later.
		GameObject destructionClone = Instantiate(destructionPrefab, new Vector2(stone.position.x, stone.position.y), Quaternion.identity);

		if (SoundManager.instance.soundStatus)
		{
			try
			{
				destructionClone.GetComponent<AudioSource>().Play();
			}
			catch (Exception e)
			{
				Debug.Log("Cannot Play Sound " + e.ToString());
			}
		}



		Destroy(stone.gameObject);
		Destroy(destructionClone, 2f);
	}



	private void ResetTimer()
	{
		gameController.FreeModeTime.text = "0:00:00";
	}
	/// <summary>
	/// Self-rescheduling tick that keeps polling while paused without adding time, until StopTimer
	/// cancels it.
	/// </summary>
	public void TimeLevel()
	{
		if (!gameController.isPaused)
		{
			levelTimer += Time.deltaTime;
			niceTime = NiceTime(levelTimer);
			gameController.FreeModeTime.text = niceTime;
		}
		Invoke("TimeLevel", timerUpdate);
	}
	/// <summary>
	/// Minutes:seconds:hundredths; 125.5 seconds gives 2, 5 and 50, shown as 2:05:50.
	/// </summary>
	public string NiceTime(float f)
	{
		var minutes = Mathf.FloorToInt(f / 60);
		var seconds = Mathf.FloorToInt(f - minutes * 60);
		int fraction = Mathf.FloorToInt((f * 100) % 100);
		return string.Format("{0:0}:{1:00}:{2:00}", minutes, seconds, fraction);
	}
	public void StopTimer()
	{
		CancelInvoke("TimeLevel");
	}
	public void StartTimer()
	{
		Invoke("TimeLevel", timerUpdate);
	}

	public void SwitchOverviewCamera()
	{
		if (gameController.OverviewCameraTransform.gameObject.activeInHierarchy)
		{
			gameController.OverviewCameraTransform.gameObject.SetActive(false);
			gameController.OverviewSwitchButton.GetComponent<Image>().sprite = gameController.OverviewCameraOff;
		}
		else
		{
			gameController.OverviewCameraTransform.gameObject.SetActive(true);
			gameController.OverviewSwitchButton.GetComponent<Image>().sprite = gameController.OverviewCameraOn;
		}

	}

	/// <summary>
	/// Reverses a game over: resumes through GameController, clears both game-over flags, restarts
	/// the clock and runs the cooldown.
	/// </summary>
	public void StartCoolDown()
	{
		gameController.FreeModeCoolDownFill.GetComponent<Image>().fillAmount = 1;
		gameController.GameResume();
		gameController.isGameOver = false;
		isGameOver = false;
		canInstantiate = true;
		StartTimer();
		StartCoroutine(countdown());
	}
	/// <summary>
	/// Unlike the challenge check, this starts at once; the loop runs waitTime+1 one-second steps,
	/// showing 9 down to 0 for the default 10, and the final pass hides the panel, restores the
	/// counter text and ends the cooldown.
	/// </summary>
	IEnumerator countdown()
	{
		coolingDown = true;
		gameController.FreeModeCoolDown.gameObject.SetActive(true);
		for (int i = waitTime + 1; i > 0; i--)
		{
			yield return new WaitForSeconds(1f);
			gameController.FreeModeCoolDownCounter.text = (i - 2).ToString();
			if (i == 1)
			{

				gameController.FreeModeCoolDown.gameObject.SetActive(false);
				gameController.FreeModeCoolDownCounter.text = waitTime.ToString();
				coolingDown = false;
			}
		}
	}
	public void UpdateScore()
	{
		// 5 points per counted stone plus one per whole meter; 3 stones at 12.9 m give 27.
		scoreCounter = stoneCounter * 5 + (int)maxHeightReached;
		gameController.FreeModeScoreCounter.text = scoreCounter.ToString();
	}

	private void SaveFreeModeData()
	{
		// Saves the level mode, score, whole meters, stone count and elapsed seconds.
		SaveManager.SaveFreeModeData(new FreeModeData
		{
			LevelMode = gameController.freeModeLevel,
			Score = scoreCounter,
			Height = (int)maxHeightReached,
			Stones = stoneCounter,
			Time = levelTimer
		});
	}
}
