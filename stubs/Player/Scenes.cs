// The player's scenes, standing in for the engine's scene files: the first scene ("Main") holds the
// root object kept across loads, with the cameras, the music, the managers, the event system and
// the canvas with every panel; each mode scene holds its mode controller with the stone prefabs,
// a base, a ground, a level camera and decor. Art and sounds are blank named placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal static class Scenes
{
    public static readonly string[] Difficulties = { "Easy", "Medium", "Hard" };

    /// <summary>
    /// The widths of each set's stones; every stone is one unit high.
    /// </summary>
    private static readonly Dictionary<string, float[]> StoneSets = new Dictionary<string, float[]>
    {
        { "Easy", new[] { 2.0f, 1.8f, 1.6f } },
        { "Medium", new[] { 1.4f, 1.2f, 1.0f } },
        { "Hard", new[] { 1.0f, 0.8f, 0.6f } }
    };

    private static readonly (bool stones, bool height, bool timeAttack, int stoneTarget, int heightTarget, float time, string description)[] Levels =
    {
        (true, false, false, 3, 0, 0, "Stack 3 stones"),
        (false, true, false, 0, 3, 0, "Build a tower 3 m high"),
        (true, false, true, 4, 0, 20, "Stack 4 stones in 20 seconds"),
        (false, true, false, 0, 5, 0, "Build a tower 5 m high"),
        (false, true, true, 0, 4, 30, "Build a tower 4 m high in 30 seconds")
    };

    private static readonly int[] ChallengeHeights = { 4, 6, 8 };

    private static readonly Dictionary<string, UnityEngine.Object> art = new Dictionary<string, UnityEngine.Object>();

    private static T Art<T>(string name, Func<T> make) where T : UnityEngine.Object
    {
        if (!art.ContainsKey(name))
        {
            art[name] = make();
        }
        return (T)art[name];
    }

    private static Sprite Art(string name, float width = 100, float height = 100)
    {
        return Art(name, () => new Sprite(name, width, height));
    }

    private static AudioClip Clip(string name)
    {
        return Art(name, () => new AudioClip(name));
    }

    public static void Register()
    {
        foreach (string difficulty in Difficulties)
        {
            Engine.scenes["FreeMode" + difficulty] = () => Mode<FreeModeController>(difficulty);
        }
        for (int number = 1; number <= Levels.Length; number++)
        {
            var goal = Levels[number - 1];
            Engine.scenes["Level" + number] = () =>
            {
                LevelModeController level = Mode<LevelModeController>("Easy");
                level.isStoneCountMode = goal.stones;
                level.isHeightCountMode = goal.height;
                level.isTimeAttackMode = goal.timeAttack;
                level.stoneCountTarget = goal.stoneTarget;
                level.heightCountTarget = goal.heightTarget;
                level.timeCountTarget = goal.time;
                level.startDescription = goal.description;
            };
        }
        for (int number = 1; number <= ChallengeHeights.Length; number++)
        {
            int height = ChallengeHeights[number - 1];
            Engine.scenes["Challenge" + number] = () =>
            {
                ChallengeModeController challenge = Mode<ChallengeModeController>("Medium");
                challenge.heightCountTarget = height;
                challenge.startDescription = "Build a tower " + height + " m high";
            };
        }
    }

    private static void Set(object target, string field, object value)
    {
        // Sets a field by name through reflection, as a scene file fills a serialized field.
        // GetField finds only public fields, where Unity also fills private fields marked
        // SerializeField.
        target.GetType().GetField(field).SetValue(target, value);
    }

    private static GameObject Make(GameObject parent, string name, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.SetActive(active);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    private static GameObject Label(GameObject parent, string name, string text = "")
    {
        GameObject go = Make(parent, name);
        go.AddComponent<Text>().text = text;
        return go;
    }

    private static GameObject Picture(GameObject parent, string name, string sprite)
    {
        GameObject go = Make(parent, name);
        go.AddComponent<Image>().sprite = sprite == null ? null : Art(sprite);
        return go;
    }

    private static GameObject Button(GameObject parent, string name, Action onClick, string sprite = null)
    {
        GameObject go = Picture(parent, name, sprite);
        // Each button holds one Action, which this assignment replaces, where Unity's onClick is a
        // UnityEvent that listeners are added to.
        go.AddComponent<Button>().onClick = onClick;
        return go;
    }

    private static GameObject Placed(string name, float x, float y, string tag = "Untagged")
    {
        GameObject go = new GameObject(name) { tag = tag };
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }

    private static void Box(GameObject go, float width, float height)
    {
        go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
    }

    /// <summary>
    /// A mode scene: the base's top is the BaseGround, the wide ground lies below it.
    /// </summary>
    private static T Mode<T>(string stoneSet) where T : MonoBehaviour, new()
    {
        Box(Placed("Ground", 0, -6, "Ground"), 40, 2);
        Box(Placed("Base", 0, -4.5f, "Base"), 3, 1);
        GameObject baseGround = Placed("BaseGround", 0, -4);
        GameObject camera = Placed("LevelCamera", 0, 0);
        camera.AddComponent<Camera>();
        camera.AddComponent<LevelCamera>();
        foreach (var (name, x, y, speed, width) in new[] { ("Cloud1", -2f, 4f, 0.4f, 2f), ("Cloud2", 5.5f, 5.5f, 0.5f, 3f) })
        {
            GameObject cloud = Placed(name, x, y);
            cloud.AddComponent<Renderer>().bounds = new Bounds { size = new Vector3(width, 1, 0) };
            cloud.AddComponent<CloudController>().speed = speed;
        }
        Placed("Sun", 2.5f, 5).AddComponent<Rotate>().rotationsPerMinute = 5;

        float[] widths = StoneSets[stoneSet];
        Sprite[] images = new Sprite[widths.Length];
        GameObject[] prefabs = new GameObject[widths.Length];
        for (int i = 0; i < widths.Length; i++)
        {
            string name = stoneSet + "Stone" + (i + 1);
            images[i] = Art(name, widths[i] * Camera.PixelsPerUnit, Camera.PixelsPerUnit);
            prefabs[i] = Engine.Asset(new GameObject(name) { tag = "Stone" });
            prefabs[i].AddComponent<Rigidbody2D>();
            Box(prefabs[i], widths[i], 1);
            prefabs[i].AddComponent<StoneController>();
            prefabs[i].AddComponent<AudioSource>().clip = Clip("StoneHit");
        }
        T mode = new GameObject(typeof(T).Name).AddComponent<T>();
        Set(mode, "StoneImages", images);
        Set(mode, "StonePrefabs", prefabs);
        Set(mode, "BaseGround", baseGround.transform);
        return mode;
    }

    /// <summary>
    /// The first scene. Fields that name an object are joined to the object of that name under
    /// the script's own object, as the scene file joins them; sprites and clips to placeholders.
    /// </summary>
    public static void Main()
    {
        // Unity runs the Start methods of different scripts in no set order unless script
        // execution order gives one. Here the order in which the components are added below
        // decides it.
        GameObject root = new GameObject("GameController");
        // Start runs in this order: the sound setting is restored before the menu asks for its
        // clip, and the leaderboard is ready before a saved login is restored.
        SoundManager sound = root.AddComponent<SoundManager>();
        LeaderboardManager board = root.AddComponent<LeaderboardManager>();
        GameController game = root.AddComponent<GameController>();
        AudioSource music = root.AddComponent<AudioSource>();
        PlayFabManager playFab = root.AddComponent<PlayFabManager>();
        AdsManager ads = root.AddComponent<AdsManager>();
        root.AddComponent<EventSystem>();

        GameObject camera = Make(root, "MainCamera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 1, -10);
        game.CameraTransform = camera.transform;
        GameObject overview = Make(root, "OverviewCamera", false);
        overview.AddComponent<Camera>();
        game.OverviewCameraTransform = overview.transform;
        game.StoneDestruction = Engine.Asset(new GameObject("StoneDestruction"));
        game.StoneDestruction.AddComponent<AudioSource>().clip = Clip("StoneBreak");

        GameObject canvas = Make(root, "Canvas");
        List<Transform> soundButtons = new List<Transform>();

        GameObject main = Make(canvas, "MainPanel");
        Button(main, "FreeMode", () => game.Mode("FreeModeSelection"));
        Button(main, "Levels", () => game.Mode("LevelSelection"));
        Button(main, "Challenges", () => game.Mode("ChallengeSelection"));
        soundButtons.Add(Button(main, "Sound", sound.SwitchSound).transform);
        GameObject facebook = Button(main, "facebookButton", playFab.FacebookLogin, "facebookLoggedOut");
        Label(facebook, "facebookText", "Challenge other players!");
        Make(Make(facebook, "facebookProfileBorder", false), "facebookProfileImage").AddComponent<RawImage>();
        Button(main, "Share", game.Share);
        Button(main, "Quit", game.QuitApplication);

        GameObject freeModes = Make(canvas, "FreeModeSelectionPanel", false);
        foreach (string difficulty in Difficulties)
        {
            Bests(Button(freeModes, difficulty, () => game.LoadFreeMode(difficulty))).AddComponent<FreeModeButtonController>().LevelMode = difficulty;
            Button(freeModes, difficulty + "Leaderboard", () => game.ShowLeaderboard("FreeMode" + difficulty));
        }
        Button(freeModes, "Back", game.LoadMainMenu);
        Selection<LevelButtonController>(canvas, "Level", Levels.Length, game.LoadLevel, game);
        Selection<ChallengeButtonController>(canvas, "Challenge", ChallengeHeights.Length, game.LoadChallenge, game);

        GameObject free = Make(canvas, "FreeModePanel", false);
        Playing(free, "FreeMode", "OverviewSwitchButton", game);
        GameObject coolDown = Make(free, "FreeModeCoolDown", false);
        Picture(coolDown, "FreeModeCoolDownFill", "CoolDownFill");
        Label(coolDown, "FreeModeCoolDownCounter", "10");
        GameObject gameOver = Make(canvas, "GameOverPanel", false);
        Button(gameOver, "Video", ads.ShowRewardBasedVideoAd);
        Ending(gameOver, game);
        Stages(canvas, game, "LevelMode", "LevelGameOverPanel", "LevelGameOverDescription", game.StartLevel, "NextLevelButton", game.StartNextLevel, "NewLevelsMessage");
        Stages(canvas, game, "ChallengeMode", "ChallengeModeGameOverPanel", "ChallengeGameOverDescription", game.StartChallenge, "NextChallengeButton", game.StartNextChallenge, "NewChallengesMessage");

        GameObject pause = Make(canvas, "PausePanel", false);
        Button(pause, "Resume", game.GameResume);
        Button(pause, "Restart", game.RestartGame);
        Button(pause, "Menu", game.LoadMainMenu);
        soundButtons.Add(Button(pause, "Sound", sound.SwitchSound).transform);
        Make(canvas, "Heights", false);
        Make(canvas, "ScreenShot", false);

        GameObject boards = Make(canvas, "LeaderboardPanel", false);
        Label(boards, "LeaderboardTitle", "Leaderboard");
        Label(boards, "PlayerMessage");
        Button(boards, "GlobalButton", board.GetGlobalPlayersData).AddComponent<Outline>();
        Button(boards, "FriendsButton", board.GetFriendsPlayersData).AddComponent<Outline>();
        Make(boards, "PlayersList");
        Button(boards, "HideLeaderboard", game.HideLeaderboard);
        GameObject login = Make(boards, "LoginPanel", false);
        Button(login, "Login", playFab.FacebookLogin);
        Button(login, "HideLogin", board.HideLogin);
        board.FirstPosition = Row("FirstPosition");
        board.SecondPosition = Row("SecondPosition");
        board.ThirdPosition = Row("ThirdPosition");
        board.OtherPosition = Row("OtherPosition");

        sound.SoundButtons = soundButtons.ToArray();
        sound.AudioSources = new[] { music };
        foreach (MonoBehaviour behaviour in Engine.Tree(root).SelectMany(go => go.components.OfType<MonoBehaviour>()))
        {
            Wire(behaviour);
        }
    }

    private static void Wire(MonoBehaviour behaviour)
    {
        // Only public instance fields that are still null are filled, so the fields set explicitly
        // above are kept. Unity also fills private fields marked SerializeField.
        foreach (FieldInfo field in behaviour.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => f.GetValue(behaviour) == null))
        {
            GameObject found = Engine.Tree(behaviour.gameObject).FirstOrDefault(go => go.name == field.Name);
            if (field.FieldType == typeof(Sprite))
            {
                // A null Sprite or AudioClip field always gets a placeholder of the field's name,
                // whether or not any object matches. In Unity, a reference that the scene leaves
                // unassigned stays null.
                field.SetValue(behaviour, Art(field.Name));
            }
            else if (field.FieldType == typeof(AudioClip))
            {
                field.SetValue(behaviour, Clip(field.Name));
            }
            else if (found != null && field.FieldType == typeof(GameObject))
            {
                field.SetValue(behaviour, found);
            }
            else if (found != null && typeof(Component).IsAssignableFrom(field.FieldType))
            {
                // Fields of array or list type are never joined here, since neither GameObject nor
                // Component matches their type, where a scene file can fill them.
                field.SetValue(behaviour, found.components.FirstOrDefault(field.FieldType.IsInstanceOfType));
            }
        }
    }

    private static GameObject Bests(GameObject button)
    {
        foreach (string best in new[] { "BestScore", "BestStoneCount", "BestHeightCount", "BestTime" })
        {
            Label(button, best);
        }
        return button;
    }

    private static void Selection<T>(GameObject canvas, string kind, int count, Action<int> load, GameController game) where T : MonoBehaviour, new()
    {
        GameObject panel = Make(canvas, kind + "SelectionPanel", false);
        for (int number = 1; number <= count; number++)
        {
            int chosen = number;
            GameObject button = Bests(Button(panel, kind + number, () => load(chosen)));
            Picture(button, "Lock", "Lock");
            T controller = button.AddComponent<T>();
            Set(controller, kind + "Number", number);
            Set(controller, "LevelButton", button.transform);
            Button(panel, kind + number + "Leaderboard", () => game.ShowLeaderboard(kind + chosen));
        }
        Button(panel, "Back", game.LoadMainMenu);
    }

    private static void Playing(GameObject panel, string mode, string overviewButton, GameController game)
    {
        Picture(panel, mode + "StoneImage", null);
        foreach (string counter in new[] { "Time", "StoneCounter", "HeightCounter", "ScoreCounter" })
        {
            Label(panel, mode + counter);
        }
        Button(panel, overviewButton, game.SwitchOverviewCamera, "OverviewCameraOff");
        Button(panel, "Pause", game.GamePause);
    }

    private static void Ending(GameObject panel, GameController game)
    {
        Button(panel, "Restart", game.RestartGame);
        Button(panel, "Leaderboard", game.ShowGameLeaderboard);
        Button(panel, "Share", game.Share);
        Button(panel, "Menu", game.LoadMainMenu);
    }

    /// <summary>
    /// The panels of a level or challenge: play, start, complete and game over.
    /// </summary>
    private static void Stages(GameObject canvas, GameController game, string mode, string gameOverPanel, string gameOverText, Action start, string nextButton, Action next, string newMessage)
    {
        GameObject play = Make(canvas, mode + "Panel", false);
        Playing(play, mode, mode + "OverviewSwitchButton", game);
        GameObject check = Make(play, mode + "StableCheck", false);
        Picture(check, mode + "StableCheckFill", "StableCheckFill");
        Label(check, mode + "StableCheckCounter");
        GameObject starting = Make(canvas, mode + "StartPanel", false);
        Label(starting, mode + "StartTitle");
        Label(starting, mode + "StartDescription");
        Button(starting, "Start", start);
        Button(starting, "Menu", game.LoadMainMenu);
        GameObject complete = Make(canvas, mode + "CompletePanel", false);
        Button(complete, nextButton, next);
        Label(complete, newMessage, "More coming soon!");
        Ending(complete, game);
        GameObject over = Make(canvas, gameOverPanel, false);
        Label(over, gameOverText);
        Ending(over, game);
    }

    /// <summary>
    /// A leaderboard row prefab with the children that LeaderboardManager finds.
    /// </summary>
    private static GameObject Row(string name)
    {
        GameObject row = Engine.Asset(new GameObject(name));
        row.AddComponent<Image>();
        Label(row, "name");
        Label(row, "score");
        Label(Picture(row, "Image", name), "position");
        Make(Make(row, "profile_mask"), "profile").AddComponent<RawImage>();
        return row;
    }
}
