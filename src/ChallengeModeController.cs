/*
 * Runs a challenge level of a stone-stacking game: after StartLevel, each Fire1 press spawns the
 * previewed stone frozen under the pointer, and releasing it hands the stone to 2D physics.
 * UpdateHeight, called with a stone's transform, counts the released stone once it reports,
 * re-enables placement, and tracks both the tallest stone (for the camera) and the best height
 * above BaseGround (for the height and score displays). When GoalReached finds the best height at
 * or above heightCountTarget, the clock stops and a stability countdown runs; if GameOver is not
 * called before it ends, the level is marked complete and saved. All HUD, panel, pause and camera
 * references come from GameController.instance, which InitiateValues needs to be set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class ChallengeModeController : MonoBehaviour
{
    /// <summary>
    /// Preview sprites; the index picked from this array also selects the prefab in StonePrefabs,
    /// so both arrays must share order and StonePrefabs must be at least as long.
    /// </summary>
    public Sprite[] StoneImages;
    public GameObject[] StonePrefabs;
    /// <summary>
    /// Ground reference; a stone's height is its y minus this transform's y.
    /// </summary>
    public Transform BaseGround;

    /// <summary>
    /// The stone spawned by the last press; it stays set after release until UpdateHeight receives
    /// it, which keeps new presses blocked in the meantime.
    /// </summary>
    private GameObject currentStone;
    /// <summary>
    /// Non-null only while the pointer holds the stone, so Update moves it with the pointer.
    /// </summary>
    private GameObject currentStoneHold;
    private int nextStoneID;
    private bool isGameOver;
    /// <summary>
    /// Cleared on release and set again when the released stone reaches UpdateHeight or the game
    /// ends, allowing only one falling stone at a time.
    /// </summary>
    private bool canInstantiate;

    /// <summary>
    /// True only during the stability countdown; Update then blocks placement and camera follow and
    /// drains the check fill.
    /// </summary>
    [HideInInspector]
    public bool stabilizingCheck;
    [HideInInspector]
    public bool isLevelStarted;
	[HideInInspector]
	public bool isLevelCompleted;
	

    /// <summary>
    /// Camera target y: the highest stone's y, never below GameController.initialCameraHeight.
    /// </summary>
    private float highestStone;
    /// <summary>
    /// Best height above BaseGround in world units, shown as whole meters; it only grows.
    /// </summary>
    private float maxHeightReached;
    /// <summary>
    /// Length in seconds of the stability countdown and of the fill drain.
    /// </summary>
    private int stableWaitTime = 5;
    private int stoneCounter;
    private int scoreCounter;
    private float levelTimer;
    private float timerUpdate = 0.01f;
    private string niceTime;

    [Header("Challenge Mode")]
    public int heightCountTarget;
    public string startDescription;
    private string GameOverTimeUpDescription = "Time up...\n\nTry Again\nwin and raise your rank!";
    private string GameOverFallDownDescription = "Your tower fall down\n\nTry Again\nwin and raise your rank!";


    private GameController gameController;
    public static ChallengeModeController instance;

    void Start()
    {
        // The first controller to start becomes instance; later ones keep running but are not
        // registered.
        if (instance == null)
            instance = this;

        if (GameController.instance != null)
        {
            gameController = GameController.instance;
            GenerateNextStone();
        }
        
        InitiateValues();
    }

    /// <summary>
    /// Resets per-level state and the HUD, then shows the start panel; nothing can be placed until
    /// StartLevel sets isLevelStarted.
    /// </summary>
    private void InitiateValues()
    {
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

        gameController.ChallengeModeStoneCounter.text = "0";
        gameController.ChallengeModeHeightCounter.text = "0 m.";
        gameController.ChallengeModeScoreCounter.text = "0";
        gameController.ChallengeModeStableCheckCounter.text = stableWaitTime.ToString();

        ResetTimer();

        gameController.ChallengeModeStartTitle.text = "Challenge\n" + gameController.currentChallenge;
        gameController.ChallengeModeStartDescription.text = startDescription + "\nGood Luck!";


        gameController.ChallengeModeStartPanel.gameObject.SetActive(true);
    }
    void Update()
    {
        // Placement, pointer tracking and camera follow run only while the level is started, not
        // paused, not over, not completed and not in the stability check.
        if (!isGameOver && !gameController.isPaused && isLevelStarted && !isLevelCompleted && !stabilizingCheck)
        {
            bool isTapOverUI = false;
            // In the editor the mouse pointer is tested; on devices the first touch (id 0) is
            // tested.
            if (Application.isEditor)
            {
                isTapOverUI = EventSystem.current.IsPointerOverGameObject();
            }
            else
            {
                isTapOverUI = EventSystem.current.IsPointerOverGameObject(0);
            }

            if (EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject.tag == "CoolDown") //prevent freemode cooldown buton
            {
                isTapOverUI = false;
            }

            // A press over UI is ignored so that tapping a button does not spawn a stone.
            if (Input.GetButtonDown("Fire1") && canInstantiate && !isTapOverUI)
            {
                Vector2 position = Camera.main.ScreenToWorldPoint(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
                currentStone = Instantiate(StonePrefabs[nextStoneID], new Vector2(position.x, position.y), Quaternion.identity);
                // Frozen, kinematic and without a collider, the held stone neither falls nor
                // pushes the tower.
                currentStone.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
                currentStone.GetComponent<Rigidbody2D>().isKinematic = true;
                currentStone.GetComponent<BoxCollider2D>().enabled = false;
                currentStoneHold = currentStone;
                // The preview advances to the next stone as soon as the current one is taken.
                GenerateNextStone();
            }

            if (currentStoneHold != null)
            {
                // The held stone sits 150 screen pixels above the pointer, at depth 1 from the
                // camera.
                currentStone.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y + 150, 1));
            }

            UpdateCameraPosition();
        }
        else
        {
            // Only game over brings the camera back down; pause, the start panel, the check and
            // completion leave it where it is.
            if(isGameOver)
                ResetCameraPosition();
        }

        // Release is checked outside the play gate, so a held stone is still dropped if play stops
        // while it is held.
        if (Input.GetButtonUp("Fire1") && currentStone != null)
        {
            currentStoneHold = null;
            canInstantiate = false;
            currentStone.GetComponent<Rigidbody2D>().isKinematic = false;
            currentStone.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
            currentStone.GetComponent<BoxCollider2D>().enabled = true;
        }

        if (stabilizingCheck && !isGameOver)
        {
            // Drains the bar by 1/stableWaitTime per second, so a full bar empties in about 5
            // seconds with the default.
            gameController.ChallengeModeStableCheckFill.GetComponent<Image>().fillAmount -= 1.0f / stableWaitTime * Time.deltaTime;
        }

        UpdateHeightCounter();
    }

    public void GenerateNextStone()
    {
        // Integer Random.Range excludes the upper bound, so the index stays within 0 to Length-1.
        nextStoneID = UnityEngine.Random.Range(0, StoneImages.Length);
        Image stoneImage = gameController.ChallengeModeStoneImage.GetComponent<Image>();
        Sprite sprite = StoneImages[nextStoneID];
        // The preview is drawn at a fifth of the sprite's pixel size; a 200x100 sprite gives a
        // 40x20 image.
        stoneImage.rectTransform.sizeDelta = new Vector2(sprite.rect.size.x / 5, sprite.rect.size.y / 5);
        stoneImage.sprite = sprite;
    }

    private void UpdateStoneCounter()
    {
        stoneCounter++;
        gameController.ChallengeModeStoneCounter.text = stoneCounter.ToString();
    }
    private void UpdateHeightCounter()
    {
        gameController.ChallengeModeHeightCounter.text = (int)maxHeightReached + " m.";
    }
    public void GameOver()
    {
        // Ignored once the level is completed or already over, so repeated falls end the game only
        // once.
        if (!isLevelCompleted && !isGameOver)
        {
            canInstantiate = true;
            gameController.isGameOver = true;
            isGameOver = true;
            gameController.ChallengeModeStableCheck.gameObject.SetActive(false);
            StopTimer();

            gameController.ChallengeGameOverDescription.text = GameOverFallDownDescription;
            StartCoroutine(ShowGameOver());
        }
    }
    IEnumerator ShowGameOver()
    {
        // The game-over panel appears one second after GameOver.
        yield return new WaitForSeconds(1f);
        gameController.ChallengeModeGameOverPanel.gameObject.SetActive(true);
    }
    /// <summary>
    /// If the reported stone is the released currentStone, it is counted once and placement is
    /// re-enabled; every call then refreshes the camera target, best height and score.
    /// </summary>
    public void UpdateHeight(Transform stoneTransform)
    {
        if (stoneTransform.gameObject == currentStone)
        {
            UpdateStoneCounter();
            currentStone = null;
            canInstantiate = true;
        }

        // Recomputed from scratch on each call, so a stone that fell or was destroyed no longer
        // holds the camera up.
        highestStone = gameController.initialCameraHeight;
        GameObject[] allStones = GameObject.FindGameObjectsWithTag("Stone");

        foreach (GameObject stone in allStones)
        {
            // currentStone is excluded so a stone that is still held or falling does not lift the
            // camera; after the reset above it is null and every stone counts.
            if (stone.transform.position.y > highestStone && stone != currentStone)
                highestStone = stone.transform.position.y;
        }

        // A new best is recorded only above the previous one; with ground y -4, best 6 and stone y
        // 3.5, 3.5 > 2 holds, so the best becomes 7.5.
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
        // Each frame closes the fraction Time.deltaTime of the vertical gap, so the camera eases
        // toward the target; at 60 fps that is about 1/60 of the gap per frame.
        cameraTransform.position = Vector3.Lerp(cameraTransform.position, newCameraPosition, Time.deltaTime);
    }
    public void ResetCameraPosition()
    {
        Transform cameraTransform = GameController.instance.CameraTransform;
        Vector3 newCameraPosition = new Vector3(cameraTransform.position.x, 0, cameraTransform.position.z);
        // Eases back toward y 0 at the same rate, keeping x and z.
        cameraTransform.position = Vector3.Lerp(cameraTransform.position, newCameraPosition, Time.deltaTime);
    }
    public void DestroyStone(Transform stone)
    {
        GameObject destructionPrefab = gameController.StoneDestruction;
        // The destruction effect is spawned at the stone's x and y before the stone is removed.
        GameObject destructionClone = Instantiate(destructionPrefab, new Vector2(stone.position.x, stone.position.y), Quaternion.identity);

        if (SoundManager.instance.soundStatus)
        {
            // A missing or failing AudioSource is only logged, so the stone is still destroyed.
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
        // The effect object is removed two seconds later.
        Destroy(destructionClone, 2f);
    }

    private void ResetTimer()
    {
        gameController.ChallengeModeTime.text = "0:00:00";
    }
    /// <summary>
    /// Adds time, refreshes the clock text, then schedules itself again; while paused it keeps
    /// polling without adding time, until StopTimer cancels the pending call.
    /// </summary>
    public void TimeLevel()
    {
        if (!gameController.isPaused)
        {
            // Invoke runs this at most once a frame, so each call adds the frame's time.
            levelTimer += Time.deltaTime;
            niceTime = NiceTime(levelTimer);
            gameController.ChallengeModeTime.text = niceTime;
        }
        Invoke("TimeLevel", timerUpdate);
    }
    /// <summary>
    /// Formats seconds as minutes:seconds:hundredths; 75.25 gives 1, 15 and 25, shown as 1:15:25.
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
    /// <summary>
    /// Starts a new tick chain; call it only when none is pending, since each running chain adds
    /// the frame time.
    /// </summary>
    public void StartTimer()
    {
        Invoke("TimeLevel", timerUpdate);
    }

    public void SwitchOverviewCamera()
    {
        if (gameController.OverviewCameraTransform.gameObject.activeInHierarchy)
        {
            gameController.OverviewCameraTransform.gameObject.SetActive(false);
            gameController.ChallengeModeOverviewSwitchButton.GetComponent<Image>().sprite = gameController.OverviewCameraOff;
        }
        else
        {
            gameController.OverviewCameraTransform.gameObject.SetActive(true);
            gameController.ChallengeModeOverviewSwitchButton.GetComponent<Image>().sprite = gameController.OverviewCameraOn;
        }

    }

    public void UpdateScore()
    {
        // Each counted stone is worth 5 points, plus one point per whole meter; 4 stones at 7.5 m
        // give 27.
        scoreCounter = stoneCounter * 5 + (int)maxHeightReached;
        gameController.ChallengeModeScoreCounter.text = scoreCounter.ToString();
    }


    /// <summary>
    /// Enables input, hides the start panel and starts the clock.
    /// </summary>
    public void StartLevel()
    {
        isLevelStarted = true;
        gameController.ChallengeModeStartPanel.gameObject.SetActive(false);
        StartTimer();
    }

    public void GoalReached()
    {
        //Task finished check
        if (!stabilizingCheck && !isGameOver && !isLevelCompleted && maxHeightReached >= heightCountTarget)
        {
            StopTimer();
            StartStableCheck();
        }
    }
    public void StartStableCheck()
    {
        gameController.ChallengeModeStableCheckFill.GetComponent<Image>().fillAmount = 1;
        StartCoroutine(Stablecountdown());
    }
    /// <summary>
    /// After one second the check becomes active; the loop then runs stableWaitTime+1 one-second
    /// steps, showing 4, 3, 2, 1, 0 for the default 5, and the last pass (i == 1) hides the panel
    /// and restores the counter text.
    /// </summary>
    IEnumerator Stablecountdown()
    {
        yield return new WaitForSeconds(1f);
        stabilizingCheck = true;
        gameController.ChallengeModeStableCheck.gameObject.SetActive(true);
        for (int i = stableWaitTime + 1; i > 0; i--)
        {
            yield return new WaitForSeconds(1f);
            gameController.ChallengeModeStableCheckCounter.text = (i - 2).ToString();
            if (i == 1)
            {
                gameController.ChallengeModeStableCheck.gameObject.SetActive(false);
                gameController.ChallengeModeStableCheckCounter.text = stableWaitTime.ToString();
                stabilizingCheck = false;

                // A GameOver during the countdown sets isGameOver, so the level is then not
                // completed.
                if (!isGameOver)
                {
                    //FinishChallengeLevel
                    isLevelCompleted = true;
                    gameController.ChallengeModeCompletePanel.gameObject.SetActive(true);

                    // When currentChallenge is 3, the next-challenge button is hidden and the
                    // new-challenges message is shown instead.
                    if (gameController.currentChallenge == 3)
                    {
                        gameController.NextChallengeButton.gameObject.SetActive(false);
                        gameController.NewChallengesMessage.gameObject.SetActive(true);
                    }
                    else
                    {
                        gameController.NextChallengeButton.gameObject.SetActive(true);
                        gameController.NewChallengesMessage.gameObject.SetActive(false);
                    }

                    SaveChallengeData();
                }
            }
        }     
    }
   
    private void SaveChallengeData()
    {
        // Stores the challenge number, score, whole meters, stone count and elapsed seconds
        // through SaveManager.
        SaveManager.SaveChallengeData(new ChallengeData
        {
            ChallengeNumber = gameController.currentChallenge,
            Score = scoreCounter,
            Height = (int)maxHeightReached,
            Stones = stoneCounter,
            Time = levelTimer
        });
    }
}
