/*
 * Runs the game's screen flow: a persistent object that switches UI panels, pause state and music
 * between the main menu, the free, level and challenge modes and their selection screens. The Load
 * methods store which scene was chosen, load it by a built name and then call Mode, which first
 * hides everything through DisableModes and then turns on only the chosen screen. The currentMode
 * string and the mode flags it leaves behind drive pause, resume, restart, the Escape key and the
 * leaderboard key. Gameplay calls are passed on to whichever of FreeModeController,
 * LevelModeController or ChallengeModeController the flags select, and leaderboard calls to
 * LeaderboardManager.
 */
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Set by the first GameController to run Awake or Start; later copies leave it pointing at the
    /// first one.
    /// </summary>
    public static GameController instance = null;

    /// <summary>
    /// Static, so it keeps its value across scene loads: only the first GameController whose Awake
    /// runs is marked with DontDestroyOnLoad.
    /// </summary>
    private static bool created = false;

    [Header("Main Camera")]
    public Transform CameraTransform;
    public Transform OverviewCameraTransform;
    /// <summary>
    /// Overwritten in Start from the camera's starting Y, so a value typed in the Inspector does
    /// not last.
    /// </summary>
    public float initialCameraHeight;

    [Header("UI Panels")]
    public Transform MainPanel;
    public Transform FreeModePanel;
    public Transform GameOverPanel;
    public Transform PausePanel;
    public Transform LevelSelectionPanel;
    public Transform LevelModePanel;
    public Transform LevelModeStartPanel;
    public Transform LevelModeCompletePanel;
    public Transform LevelGameOverPanel;
    public Transform FreeModeSelectionPanel;
    public Transform ChallengeSelectionPanel;
    public Transform ChallengeModePanel;
    public Transform ChallengeModeStartPanel;
    public Transform ChallengeModeCompletePanel;
    public Transform ChallengeModeGameOverPanel;
    public Transform ScreenShot;

    [Header("Overview Camera")]
    public Camera OverviewCamera;
    public Sprite OverviewCameraOn;
    public Sprite OverviewCameraOff;

    [Header("FreeMode Items")]
    public Transform FreeModeStoneImage;
    public Text FreeModeTime;
    public Text FreeModeStoneCounter;
    public Text FreeModeHeightCounter;
    public Transform OverviewSwitchButton;
    public Transform FreeModeCoolDown;
    public Transform FreeModeCoolDownFill;
    public Text FreeModeCoolDownCounter;
    public Text FreeModeScoreCounter;

    [Header("LevelMode Items")]
    public Transform LevelModeStoneImage;
    public Text LevelModeTime;
    public Text LevelModeStoneCounter;
    public Text LevelModeHeightCounter;
    public Transform LevelModeOverviewSwitchButton;
    public Transform LevelModeCoolDown;
    public Transform LevelModeCoolDownFill;
    public Text LevelModeCoolDownCounter;
    public Text LevelModeScoreCounter;
    public Text LevelModeStartTitle;
    public Text LevelModeStartDescription;
    public Text LevelGameOverDescription;
    public Transform LevelModeStableCheck;
    public Transform LevelModeStableCheckFill;
    public Text LevelModeStableCheckCounter;
    public Transform NextLevelButton;
    public Transform NewLevelsMessage;

    [Header("ChallengeMode Items")]
    public Transform ChallengeModeStoneImage;
    public Text ChallengeModeTime;
    public Text ChallengeModeStoneCounter;
    public Text ChallengeModeHeightCounter;
    public Transform ChallengeModeOverviewSwitchButton;
    public Transform ChallengeModeCoolDown;
    public Transform ChallengeModeCoolDownFill;
    public Text ChallengeModeCoolDownCounter;
    public Text ChallengeModeScoreCounter;
    public Text ChallengeModeStartTitle;
    public Text ChallengeModeStartDescription;
    public Text ChallengeGameOverDescription;
    public Transform ChallengeModeStableCheck;
    public Transform ChallengeModeStableCheckFill;
    public Text ChallengeModeStableCheckCounter;
    public Transform NextChallengeButton;
    public Transform NewChallengesMessage;

    [Header("Other")]
    public GameObject StoneDestruction;
    public Transform Heights;
    /// <summary>
    /// The mode flags below are set by Mode and read by GamePause, GameResume, RestartGame and the
    /// other dispatch methods to pick the controller of the current mode.
    /// </summary>
    [HideInInspector]
    public bool isFreeMode = false;
    [HideInInspector]
    public bool isPaused = false;
    [HideInInspector]
    public bool isGameOver = false;
    [HideInInspector]
    public bool isLevelMode = false;
    [HideInInspector]
    public bool isChallengeMode = false;
    [HideInInspector]
    public int currentLevel;
    /// <summary>
    /// Suffix of the free mode scene, for example Easy gives both the scene name and the
    /// leaderboard key FreeModeEasy.
    /// </summary>
    [HideInInspector]
    public string freeModeLevel;
    [HideInInspector]
    public int currentChallenge;
    [HideInInspector]
    public AudioSource audioSource;

    [Header("Facebook")]
    public Transform facebookButton;
    public Text facebookText;
    public Sprite facebookLoggedOut;
    public Sprite facebookLoggedIn;
    public Transform facebookProfileImage;
    public Transform facebookProfileBorder;

    /// <summary>
    /// Name of the screen last passed to Mode; Update reads it to decide what Escape does.
    /// </summary>
    private string currentMode;

    void Awake()
    {
        if (!created)
        {
            DontDestroyOnLoad(this.gameObject);
            created = true;
        }

        if (instance == null)
        {
            instance = this;
        }
    }

    // Use this for initialization
    void Start()
    {
        if (instance == null)
        {
            instance = this;
        }

        // Looks up the AudioSource on this same GameObject; it is null if there is none.
        audioSource = GetComponent<AudioSource>();

        initiateValues();

        // Every run begins on the main menu, which also hides the other panels and starts the menu
        // music.
        Mode("MainMenu");
    }

    void initiateValues()
    {
        isFreeMode = false;
        isLevelMode = false;

        // Records the camera's height at start-up; nothing in this class changes it afterward.
        initialCameraHeight = CameraTransform.transform.position.y;
    }

    public void LoadMainMenu()
    {
        Mode("MainMenu");
    }

    public void LoadFreeMode(string mode)
    {
        freeModeLevel = mode;
        // SceneManager.LoadScene completes on the next frame, so Mode below sets up the panels
        // before the new scene's objects start.
        SceneManager.LoadScene("FreeMode" + mode);
        Mode("FreeMode");
    }

    public void LoadLevel(int levelNum)
    {
        currentLevel = levelNum;
        // For example levelNum 3 loads the scene Level3; the same number later builds the
        // leaderboard key Level3 and is the base for StartNextLevel.
        SceneManager.LoadScene("Level" + levelNum);
        Mode("LevelMode");
    }

    public void LoadChallenge(int challengeNum)
    {
        currentChallenge = challengeNum;
        SceneManager.LoadScene("Challenge" + challengeNum);
        Mode("ChallengeMode");
    }

    /// <summary>
    /// Hides every panel, clears the pause and game-over flags and stops a pending ShowHeights. Each
    /// Mode call then enables only what its screen shows.
    /// </summary>
    private void DisableModes()
    {
        MainPanel.gameObject.SetActive(false);
        FreeModePanel.gameObject.SetActive(false);
        LevelModePanel.gameObject.SetActive(false);
        LevelSelectionPanel.gameObject.SetActive(false);
        LevelModeStartPanel.gameObject.SetActive(false);
        LevelModeCompletePanel.gameObject.SetActive(false);
        FreeModeSelectionPanel.gameObject.SetActive(false);
        ChallengeSelectionPanel.gameObject.SetActive(false);
        ChallengeModePanel.gameObject.SetActive(false);
        ChallengeModeStartPanel.gameObject.SetActive(false);
        ChallengeModeCompletePanel.gameObject.SetActive(false);
        GameOverPanel.gameObject.SetActive(false);
        LevelGameOverPanel.gameObject.SetActive(false);
        ChallengeModeGameOverPanel.gameObject.SetActive(false);
        PausePanel.gameObject.SetActive(false);
        ScreenShot.gameObject.SetActive(false);
        Heights.gameObject.SetActive(false);
        StopAllCoroutines();

        isPaused = false;
        isGameOver = false;
    }

    public void Mode(string mode)
    {
        DisableModes();

        // Every switch restores normal time first, so leaving Pause by any path unfreezes the
        // game; only the Pause branch sets it back to zero.
        Time.timeScale = 1;
        currentMode = mode;

        // A mode string that matches no branch leaves every panel hidden, with time running.
        if (mode == "MainMenu")
        {
            isFreeMode = false;
            isLevelMode = false;
            // Clearing the level controller here keeps a later Pause from re-showing the level
            // panel, since Pause picks panels by which controller instances are non-null.
            LevelModeController.instance = null;

            MainPanel.gameObject.SetActive(true);
            OverviewCameraTransform.gameObject.SetActive(false);
            Heights.gameObject.SetActive(false);

            SoundManager.instance.SetMenuClip();
        }
        else if (mode == "FreeMode")
        {
            isFreeMode = true;

            FreeModePanel.gameObject.SetActive(true);
            // Free mode shows the heights only after the one-second wait in ShowHeights, while the
            // level and challenge branches show them at once; the wait is in scaled time, which
            // was just set to 1.
            StartCoroutine(ShowHeights());

            SoundManager.instance.SetGameClip();
        }
        else if (mode == "FreeModeSelection")
        {
            FreeModeSelectionPanel.gameObject.SetActive(true);
        }
        else if (mode == "Pause")
        {
            // Pause freezes scaled time and, because DisableModes hid the play panels, turns back
            // on the panel of each mode whose controller instance exists so it stays visible under
            // the pause panel; Heights stays hidden while paused.
            isPaused = true;
            Time.timeScale = 0;
            PausePanel.gameObject.SetActive(true);
            if (FreeModeController.instance != null)
            {
                FreeModePanel.gameObject.SetActive(true);
            }
            if (LevelModeController.instance != null)
            {
                LevelModePanel.gameObject.SetActive(true);
            }
            if (ChallengeModeController.instance != null)
            {
                ChallengeModePanel.gameObject.SetActive(true);
            }
        }
        else if (mode == "LevelSelection")
        {
            LevelSelectionPanel.gameObject.SetActive(true);
        }
        else if (mode == "LevelMode")
        {
            isLevelMode = true;
            LevelModePanel.gameObject.SetActive(true);
            Heights.gameObject.SetActive(true);

            SoundManager.instance.SetGameClip();
        }
        else if (mode == "ChallengeSelection")
        {
            ChallengeSelectionPanel.gameObject.SetActive(true);
        }
        else if (mode == "ChallengeMode")
        {
            isChallengeMode = true;
            ChallengeModePanel.gameObject.SetActive(true);
            Heights.gameObject.SetActive(true);

            SoundManager.instance.SetGameClip();
        }
    }

    /// <summary>
    /// Pauses only while play is under way: never after game over, and for level and challenge
    /// modes only once the level has started, before it is completed and outside its stabilizing
    /// check. These checks read the controller instance, so it must be set whenever isLevelMode or
    /// isChallengeMode is true.
    /// </summary>
    public void GamePause()
    {
        if (isFreeMode && !isGameOver)
        {
            Mode("Pause");
        }
        else if (isLevelMode && !isGameOver && !LevelModeController.instance.isLevelCompleted && !LevelModeController.instance.stabilizingCheck && LevelModeController.instance.isLevelStarted)
        {
            Mode("Pause");
        }
        else if (isChallengeMode && !isGameOver && !ChallengeModeController.instance.isLevelCompleted && !ChallengeModeController.instance.stabilizingCheck && ChallengeModeController.instance.isLevelStarted)
        {
            Mode("Pause");
        }

    }

    /// <summary>
    /// Re-enters the current mode through Mode, which clears isPaused, restores time and rebuilds
    /// the panels; in free mode the heights reappear only after ShowHeights waits one second again.
    /// </summary>
    public void GameResume()
    {
        if (isFreeMode)
        {
            Mode("FreeMode");
        }
        else if (isLevelMode)
        {
            Mode("LevelMode");
        }
        else if(isChallengeMode)
        {
            Mode("ChallengeMode");
        }
    }

    /// <summary>
    /// Passes the overview toggle to the controller of the current mode, checked in the order free,
    /// level, challenge; with no mode flag set nothing happens.
    /// </summary>
    public void SwitchOverviewCamera()
    {
        if (isFreeMode)
        {
            FreeModeController.instance.SwitchOverviewCamera();
        }
        else if (isLevelMode)
        {
            LevelModeController.instance.SwitchOverviewCamera();
        }
        else if (isChallengeMode)
        {
            ChallengeModeController.instance.SwitchOverviewCamera();
        }
    }

    /// <summary>
    /// Reloads the current scene from the stored suffix or number, which also reruns Mode and so
    /// resets the pause and game-over flags.
    /// </summary>
    public void RestartGame()
    {
        if (isFreeMode)
        {
            LoadFreeMode(freeModeLevel);
        }
        else if (isLevelMode)
        {
            LoadLevel(currentLevel);
        }
        else if (isChallengeMode)
        {
            LoadChallenge(currentChallenge);
        }
    }

    /// <summary>
    /// Only free mode forwards the cool-down; in the other modes this call does nothing.
    /// </summary>
    public void StartCoolDown()
    {
        if (isFreeMode)
        {
            FreeModeController.instance.StartCoolDown();
        }
    }

    public void StartLevel()
    {
        LevelModeController.instance.StartLevel();
    }

    /// <summary>
    /// For example from Level3 this loads Level4, so a scene for the next number has to be in the
    /// build.
    /// </summary>
    public void StartNextLevel()
    {
        LoadLevel(currentLevel + 1);
    }

    public void StartChallenge()
    {
        ChallengeModeController.instance.StartLevel();
    }

    public void StartNextChallenge()
    {
        LoadChallenge(currentChallenge + 1);
    }

    public void QuitApplication()
    {
        Application.Quit();
    }

    private void Update()
    {
        // Escape is handled in priority order: an open leaderboard closes first whatever the
        // screen; after that the main menu quits, selection screens return to the main menu, play
        // screens try to pause and the pause screen resumes. Any other screen ignores it.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if (LeaderboardManager.instance.LeaderboardPanel.gameObject.activeInHierarchy)
            {
                HideLeaderboard();
            }
            else if(currentMode == "MainMenu")
            {
                Application.Quit();
            }
            else if (currentMode == "LevelSelection")
            {
                Mode("MainMenu");
            }
            else if (currentMode == "FreeMode" || currentMode == "LevelMode" || currentMode == "ChallengeMode")
            {
                // GamePause may refuse, for example during a level's stabilizing check, and then
                // Escape does nothing.
                GamePause();
            }
            else if (currentMode == "Pause")
            {
                GameResume();
            }
            else if (currentMode == "ChallengeSelection")
            {
                Mode("MainMenu");
            }
            else if (currentMode == "FreeModeSelection")
            {
                Mode("MainMenu");
            }
        }
    }

    // LeaderBoard gamemodes
    // FreeModeEasy - FreeModeMedium - FreeModeHard
    // Level1, Level2 ... LevelN
    // Challenge1, Challenge2 ... ChallengeN
    public void ShowLeaderboard(string LeaderBoardMode)
    {
        LeaderboardManager.instance.ShowLeaderboard(LeaderBoardMode);
    }

    public void HideLeaderboard()
    {
        LeaderboardManager.instance.HideLeaderboard();
    }

    /// <summary>
    /// Builds the same key the Load methods used, such as FreeModeEasy, Level3 or Challenge2, from
    /// the stored mode flag and number.
    /// </summary>
    public void ShowGameLeaderboard()
    {
        if (isFreeMode)
        {
            LeaderboardManager.instance.ShowLeaderboard("FreeMode" + freeModeLevel);
        }
        else if (isLevelMode)
        {
            LeaderboardManager.instance.ShowLeaderboard("Level"+currentLevel);
        }
        else if (isChallengeMode)
        {
            LeaderboardManager.instance.ShowLeaderboard("Challenge"+ currentChallenge);
        }
    }

    /// <summary>
    /// Opens the native share sheet through NativeShare with a fixed subject and an invite text
    /// carrying download lines for each store.
    /// </summary>
    public void Share()
    {
        new NativeShare()
            .SetSubject("Stone Tower!")
            .SetText("I challenge you to beat me!\n\nDownload for Android:\nhttps://play.google.com/store/apps/details?id=zaltetro.stonetower\n\nDownload For IOS:\n")
            .Share();
    }

    /// <summary>
    /// Started by Mode for free mode and stopped by DisableModes, so switching screens within the
    /// first second cancels it.
    /// </summary>
    IEnumerator ShowHeights()
    {
        yield return new WaitForSeconds(1.0f);
        Heights.gameObject.SetActive(true);
    }
}
