/*
 * Runs one level of the stone-stacking mode. The player presses to spawn the previewed stone,
 * drags it while it is held kinematic above the pointer, and releases it so physics drops it.
 * UpdateHeight, given a stone's transform, counts the released stone and tracks the top stone for
 * the camera and the best height for the score. GoalReached stops the clock and starts a stability
 * countdown, which completes and saves the level unless GameOver runs first. All UI and shared
 * flags live on GameController.instance, which must exist before Start. StartLevel then begins
 * play and the matching timer.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

public class LevelModeController : MonoBehaviour {	

	public Sprite[] StoneImages;
	public GameObject[] StonePrefabs;
	public Transform BaseGround;

	private GameObject currentStone;
    private GameObject currentStoneHold;
    /// <summary>
    /// Index into both StoneImages and StonePrefabs for the stone shown in the preview and spawned
    /// on the next press.
    /// </summary>
    private int nextStoneID;
    private bool isGameOver;
    /// <summary>
    /// Set to false on release and back to true when UpdateHeight reports that stone, so only one
    /// released stone is pending at a time.
    /// </summary>
    private bool canInstantiate;
	[HideInInspector] public bool stabilizingCheck;
    [HideInInspector] public bool isLevelStarted;
    [HideInInspector] public bool isLevelCompleted;
    /// <summary>
    /// World y the camera eases toward: the top stone's y, but never below initialCameraHeight.
    /// </summary>
    private float highestStone;
    /// <summary>
    /// Best stone height above BaseGround so far, in world units. Its whole part is shown as metres
    /// and added to the score.
    /// </summary>
    private float maxHeightReached;
	private int stoneCounter;
	private int scoreCounter;
    private float levelTimer;
	private string niceTime;
	/// <summary>
	/// Seconds in the stability countdown, and the divisor for how fast its fill bar drains.
	/// </summary>
	private int stableWaitTime = 5;
	/// <summary>
	/// Delay in seconds between timer ticks scheduled with Invoke.
	/// </summary>
	private float timerUpdate = 0.01f;
	private string GameOverTimeUpDescription = "Time up...\n\nTry Again\nwin and raise your rank!";
	private string GameOverFallDownDescription = "Your tower fall down\n\nTry Again\nwin and raise your rank!";

	[Header("Level Mode")]
	public bool isStoneCountMode;
	public bool isTimeAttackMode;
	public bool isHeightCountMode;
	public int stoneCountTarget;
	public float timeCountTarget;
	public int heightCountTarget;
	public string startDescription;

	private GameController gameController;

	public static LevelModeController instance;

	// Use this for initialization
	private void Start () {
		// The first controller to run Start is kept as the shared instance.
		if (instance == null) {
			instance = this;
		}
		if (GameController.instance != null) {
			gameController = GameController.instance;
			// The preview needs gameController, so it is only generated once that is cached.
			GenerateNextStone();
		}
		InitiateValues();
	}

	private void InitiateValues() {		
		gameController.isGameOver = false;
		isGameOver = false;
		canInstantiate = true;
		stabilizingCheck = false;
		isLevelStarted = false;
		isLevelCompleted = false;

		stoneCounter = 0;
		scoreCounter = 0;

		highestStone = gameController.initialCameraHeight;
		maxHeightReached = 0f;
		
		gameController.LevelModeStoneCounter.text = "0";
		gameController.LevelModeHeightCounter.text = "0 m.";
		gameController.LevelModeScoreCounter.text = "0";
		gameController.LevelModeStableCheckCounter.text = stableWaitTime.ToString();

		// Time attack counts down from timeCountTarget and shows it. Other modes count up and show
		// 0:00:00 until the first tick.
		if (isTimeAttackMode) {
			levelTimer = timeCountTarget;
			ResetCountDownTimer();
		} else {
			ResetTimer();
		}

		gameController.LevelModeStartTitle.text = "Level\n" + gameController.currentLevel;
		gameController.LevelModeStartDescription.text = startDescription + "\nGood Luck!";
		gameController.LevelModeStartPanel.gameObject.SetActive(true);
	}
	
	// Update is called once per frame
	void Update () {

		// Spawning, dragging and camera following run only during live play: started, not paused,
		// not over, not completed and not in the stability countdown.
		if (!isGameOver && !gameController.isPaused && isLevelStarted && !isLevelCompleted && !stabilizingCheck) {
					
            bool isUIIntersected = false;
            // In the editor the mouse pointer is tested. On a device the check uses touch id 0.
            if (Application.isEditor) {
                isUIIntersected = EventSystem.current.IsPointerOverGameObject();
            } else {
                isUIIntersected = EventSystem.current.IsPointerOverGameObject(0);
            }

            // A selected UI object tagged CoolDown does not count as covering the pointer, so a
            // press can still spawn a stone.
            if (EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject.tag == "CoolDown") {
                isUIIntersected = false;
            }

            if (Input.GetButtonDown("Fire1") && canInstantiate && !isUIIntersected) {
				Vector2 touchPos = Camera.main.ScreenToWorldPoint(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
				currentStone = Instantiate(StonePrefabs[nextStoneID], new Vector2(touchPos.x, touchPos.y), Quaternion.identity);

                // While held, the stone has no rotation, no gravity response and no collider, so
                // it follows the pointer without hitting the tower.
                currentStone.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
                currentStone.GetComponent<Rigidbody2D>().isKinematic = true;
                currentStone.GetComponent<BoxCollider2D>().enabled = false;

                currentStoneHold = currentStone;

                // The next stone is rolled only after this spawn has used nextStoneID.
                GenerateNextStone();
			}

            if (currentStoneHold != null) {
                // The held stone sits 150 pixels above the pointer. A z of 1 places it one unit in
                // front of the camera.
                currentStone.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y + 150, 1));
            }

			UpdateCameraPosition();
        } else if (isGameOver) {
			// After game over, the camera eases back toward y = 0.
			ResetCameraPosition();
		}
        
		// Release is handled outside the live-play check, so a held stone is still dropped if the
		// state changes while it is held.
		if (Input.GetButtonUp("Fire1") && currentStone != null) {
            currentStoneHold = null;

            canInstantiate = false;
			currentStone.GetComponent<Rigidbody2D>().isKinematic = false;
			currentStone.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
            currentStone.GetComponent<BoxCollider2D>().enabled = true;
        }

		if (stabilizingCheck && !isGameOver) {			
			// Drains the bar by 1/stableWaitTime per second, so with 5 it empties after five
			// seconds.
			gameController.LevelModeStableCheckFill.GetComponent<Image>().fillAmount -= 1f / stableWaitTime * Time.deltaTime;
		}

		UpdateHeightCounter();
    }

    public void GenerateNextStone() {
		// Integer Random.Range excludes the upper bound, so the index runs from 0 to
		// StoneImages.Length - 1. StonePrefabs needs at least that many entries, in the same
		// order.
		nextStoneID = Random.Range(0, StoneImages.Length);
		var stoneImage = gameController.LevelModeStoneImage.GetComponent<Image>();
		var sprite = StoneImages[nextStoneID];

		// The preview is a fifth of the sprite's pixel size, so 200x150 becomes 40x30.
		stoneImage.rectTransform.sizeDelta = new Vector2 (sprite.rect.size.x / 5, sprite.rect.size.y / 5);
		stoneImage.sprite = sprite;
    }

	private void UpdateStoneCounter() {
		stoneCounter++;
		gameController.LevelModeStoneCounter.text = stoneCounter.ToString();
	}

	private void UpdateHeightCounter() {
		gameController.LevelModeHeightCounter.text = (int)maxHeightReached + " m.";
	}

	public void GameOver() {
		// Acts only once per attempt, and never after the level is completed.
		if (!isLevelCompleted && !isGameOver) {
			canInstantiate = true;
			gameController.isGameOver = true;
			isGameOver = true;
			gameController.LevelModeStableCheck.gameObject.SetActive(false);

			if (isTimeAttackMode) {
				StopCountDownTimer();
			} else {
				StopTimer();
			}

			// A clock at or below zero selects the time-up text. Otherwise the fall-down text is
			// used.
			if (levelTimer <= 0) {
				gameController.LevelGameOverDescription.text = GameOverTimeUpDescription;
			} else {
				gameController.LevelGameOverDescription.text = GameOverFallDownDescription;
			}

			// The game-over panel appears after a one-second delay.
			StartCoroutine(ShowGameOver());			
		}
    }

	private IEnumerator ShowGameOver() {
        yield return new WaitForSeconds(1f);		
		gameController.LevelGameOverPanel.gameObject.SetActive(true);
	}

	// Stone counter is muliplied by 5, for bonus
	// Score = stoneCount * 5 + heightCount
	// Level Mode Save Data: Score, Height, Stones, Time
	public void UpdateHeight(Transform stoneTransform) {
        // Only the stone last released adds to stoneCounter and allows the next spawn. Any other
        // stone only refreshes the heights.
        if (stoneTransform.gameObject == currentStone) {
			UpdateStoneCounter();
            currentStone = null;
            canInstantiate = true;
        }

        // Rebuilt from every Stone-tagged object on each call, so the camera target can also drop.
        // A currentStone still held or falling is left out.
        highestStone = gameController.initialCameraHeight;
        GameObject[] allStones = GameObject.FindGameObjectsWithTag("Stone");
        foreach (GameObject stone in allStones) {
            if (stone.transform.position.y > highestStone && stone != currentStone) {
                highestStone = stone.transform.position.y;
            }
        }

		// Height is measured from BaseGround. With the ground at -3 and the stone at 4.8, the
		// height is 7.8, shown as 7 m.
		if (stoneTransform.position.y > maxHeightReached + BaseGround.position.y && stoneTransform.gameObject != currentStone) {
			maxHeightReached = stoneTransform.position.y - BaseGround.position.y;
		}

		UpdateScore();
    }

    public void UpdateCameraPosition() {
        Transform cameraTransform = gameController.CameraTransform;
        Vector3 fromPosition = cameraTransform.position;
        Vector3 toPosition = new Vector3(fromPosition.x, highestStone, fromPosition.z);
        // Using deltaTime as the Lerp factor closes that fraction of the gap each frame, about
        // 1/60 at 60 fps. This gives easing rather than a fixed speed, and only y changes.
        cameraTransform.position = Vector3.Lerp(fromPosition, toPosition, Time.deltaTime);
    }

    public void ResetCameraPosition() {
        Transform cameraTransform = GameController.instance.CameraTransform;
        Vector3 fromPosition = cameraTransform.position;
        Vector3 toPosition = new Vector3(fromPosition.x, 0, fromPosition.z);
        cameraTransform.position = Vector3.Lerp(fromPosition, toPosition, Time.deltaTime);
    }

    public void DestroyStone(Transform stone) {
		var destructionPrefab = gameController.StoneDestruction;
		var destructionClone = Instantiate(destructionPrefab, new Vector2(stone.position.x, stone.position.y), Quaternion.identity);
		// Sound errors, such as a missing AudioSource, are only logged, and the stone is destroyed
		// either way.
		if (SoundManager.instance.soundStatus) {
			try {
				destructionClone.GetComponent<AudioSource>().Play();
			} catch (System.Exception e) {			
				Debug.Log("Cannot Play Sound " + e);
			}
        }
        Destroy(stone.gameObject);
		// The effect object is removed two seconds after it is spawned.
		Destroy(destructionClone, 2f);
	}

	// Timer
	private void ResetTimer() {
		gameController.LevelModeTime.text = "0:00:00";
	}

	/// <summary>
	/// Reschedules itself every timerUpdate (0.01 s). Invoke runs it at most once a frame, so it adds
	/// the frame's time. While paused it keeps rescheduling but adds nothing.
	/// </summary>
	public void TimeLevel() {
		if (!gameController.isPaused) {
		    levelTimer += Time.deltaTime;
		    niceTime = NiceTime(levelTimer);
		    gameController.LevelModeTime.text = niceTime;
	    }

        Invoke("TimeLevel", timerUpdate);		
	}

	/// <summary>
	/// Formats seconds as m:ss:hh, flooring each part, so 75.456 gives "1:15:45". Used for both the
	/// count-up and the count-down display.
	/// </summary>
	public string NiceTime (float f) {
	    int minutes = Mathf.FloorToInt(f / 60F);
	    int seconds = Mathf.FloorToInt(f - minutes * 60);
	    int fraction = Mathf.FloorToInt(f * 100 % 100);
	    return string.Format("{0:0}:{1:00}:{2:00}", minutes, seconds, fraction);
	}

	public void StopTimer() {
		CancelInvoke("TimeLevel");
	}

	public void StartTimer() {		
		Invoke("TimeLevel", timerUpdate);		
	}

	private void ResetCountDownTimer() {
		gameController.LevelModeTime.text = NiceTime(timeCountTarget);
	}

	public void CountDownTimeLevel() {
		if (!gameController.isPaused) {
		    levelTimer -= Time.deltaTime;
		    niceTime = NiceTime(levelTimer);
		    gameController.LevelModeTime.text = niceTime;
    	}

		// Reschedules before checking for expiry, so when GameOver runs its CancelInvoke, that
		// removes the tick just scheduled.
		Invoke("CountDownTimeLevel", timerUpdate);

		if (levelTimer <= 0) {
			GameOver();
			// The display then shows 0:00:00 instead of a negative time.
			ResetTimer();
		}
	}

	public void StopCountDownTimer() {		
		CancelInvoke("CountDownTimeLevel");
	}

	public void StartCountDownTimer() {		
		Invoke("CountDownTimeLevel", timerUpdate);
	}

	// Overview Button Controller
	public void SwitchOverviewCamera() {
		// Toggles the overview camera object and sets the button sprite to match its new state.
		if (gameController.OverviewCameraTransform.gameObject.activeInHierarchy) {
			gameController.OverviewCameraTransform.gameObject.SetActive(false);
			gameController.LevelModeOverviewSwitchButton.GetComponent<Image>().sprite = gameController.OverviewCameraOff;
		} else {
			gameController.OverviewCameraTransform.gameObject.SetActive(true);
			gameController.LevelModeOverviewSwitchButton.GetComponent<Image>().sprite = gameController.OverviewCameraOn;
		}
	}

	public void UpdateScore() {
		// Each counted stone is worth 5, plus one point per whole unit of best height. For
		// example, 4 stones and 7.8 give 20 + 7 = 27.
		scoreCounter = (stoneCounter * 5) + ((int)maxHeightReached);
		gameController.LevelModeScoreCounter.text = scoreCounter.ToString();
	}

	// On Screen "Start" button pressed
	public void StartLevel() {
		isLevelStarted = true;
		gameController.LevelModeStartPanel.gameObject.SetActive(false);

		// isTimeAttackMode picks the timer here, in GameOver and in GoalReached, so each stop
		// matches the timer that was started.
		if (isTimeAttackMode) {
			StartCountDownTimer();
		} else {
			StartTimer();
		}
	}

	public void GoalReached() {
		// Ignored while the stability countdown is running, or after game over or completion.
		if (!stabilizingCheck && !isGameOver && !isLevelCompleted) {

			// Stone-count mode is checked first. Height mode applies only when stone-count mode is
			// off.
			if (isStoneCountMode) {
				if (stoneCounter >= stoneCountTarget) {
					if (isTimeAttackMode) {
						// Stopping the clock at the goal fixes the time that SaveLevelData stores.
						StopCountDownTimer();
					} else {
						StopTimer();
					}
					StartStableCheck();
				}
			} else if (isHeightCountMode) {
				if (maxHeightReached >= heightCountTarget) {
					if (isTimeAttackMode) {
						StopCountDownTimer();
					} else {
						StopTimer();
					}
					StartStableCheck();
				}
			}			
		}
	}

	public void StartStableCheck() {
		// The bar starts full, and Update drains it once stabilizingCheck turns on.
		gameController.LevelModeStableCheckFill.GetComponent<Image>().fillAmount = 1f;
		StartCoroutine(Stablecountdown());
	}

	IEnumerator Stablecountdown () {
		// During this first second stabilizingCheck is still false, so live play in Update
		// continues.
		yield return new WaitForSeconds(1f);
		stabilizingCheck = true;
		gameController.LevelModeStableCheck.gameObject.SetActive(true);

		// Six one-second steps, i = 6 down to 1, show 4, 3, 2, 1 and 0. At i = 1 the counter
		// resets to stableWaitTime, about seven seconds after StartStableCheck.
		for (int i = stableWaitTime+1; i > 0; i--) {
			yield return new WaitForSeconds(1f);
			gameController.LevelModeStableCheckCounter.text = (i-2).ToString();

			if (i == 1) {
				gameController.LevelModeStableCheck.gameObject.SetActive(false);
				gameController.LevelModeStableCheckCounter.text = stableWaitTime.ToString();
				stabilizingCheck = false;
				
				// If GameOver ran during the countdown, the panel and the save are skipped, but
				// the check state above is still reset.
				if (!isGameOver) {					
					isLevelCompleted = true;					
					gameController.LevelModeCompletePanel.gameObject.SetActive(true);

					// At level 5 the next-level button is hidden and the new-levels message is
					// shown. Every other level gets the reverse.
					if (gameController.currentLevel == 5) {
						gameController.NextLevelButton.gameObject.SetActive(false);
						gameController.NewLevelsMessage.gameObject.SetActive(true);
					} else {
						gameController.NextLevelButton.gameObject.SetActive(true);
						gameController.NewLevelsMessage.gameObject.SetActive(false);
					}

					SaveLevelData();
				}
			}
		}
	}

	void SaveLevelData() {
		var levelData = new LevelData();
		levelData.LevelNumber = gameController.currentLevel;
		levelData.Score = scoreCounter;
		levelData.Height = (int)maxHeightReached;
		levelData.Stones = stoneCounter;
		// In time attack this is the time left. Otherwise it is the time taken.
		levelData.Time = levelTimer;
		if (isTimeAttackMode) {
			// The time-attack flag is stored as 1 or 0.
			levelData.isTimeAttackLevel = 1;
		} else {
			levelData.isTimeAttackLevel = 0;
		}

		SaveManager.SaveLevelData(levelData);
	}
}
