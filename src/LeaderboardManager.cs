/*
 * Shows a leaderboard panel for one game mode key and fills it with player rows. ShowLeaderboard
 * stores the key, sets the title, clears old rows and asks PlayFabManager for the global list; the
 * Friends tab and a finished login ask again with the same stored key. GeneratePlayersList then
 * replaces the rows, picking a prefab per rank, filling name, score and position, loading each
 * profile picture in a coroutine and highlighting the row whose PlayerID matches the current
 * player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardManager : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so a call through it before this object's Start has run finds it null.
    /// </summary>
    public static LeaderboardManager instance;

    public Transform LeaderboardPanel;
    public Transform PlayersList;
    public Transform LoginPanel;
    public GameObject FirstPosition;
    public GameObject SecondPosition;
    public GameObject ThirdPosition;
    public GameObject OtherPosition;
    public Sprite CurrentPlayerBackground;
    public Sprite PlayerBackground;
    public Text LeaderboardTitle;
    public Text PlayerMessage;

    /// <summary>
    /// Rows last passed to GeneratePlayersList; created empty in Start.
    /// </summary>
    private List<PlayerData> PlayersListData;
    /// <summary>
    /// Mode key of the open board, such as FreeModeEasy or Level3; the Global and Friends tabs
    /// reuse it to request the matching list.
    /// </summary>
    private string LeaderboardMode;
    public Transform GlobalButton;
    public Transform FriendsButton;

    private void Start()
    {
        if (instance == null)
        {
            instance = this;
        }

        PlayersListData = new List<PlayerData>();
        LeaderboardMode = string.Empty;
    }

    public void ShowLeaderboard(string LeaderBoardMode)
    {
        LeaderboardMode = LeaderBoardMode;
        SetTitle(LeaderBoardMode);

        // Old rows are cleared before the panel shows, so a previous board is not seen while the
        // new list is requested.
        ClearPlayersList();
        LeaderboardPanel.gameObject.SetActive(true);
        // The board always opens on the global tab.
        GetGlobalPlayersData();
    }

    public void HideLeaderboard()
    {
        LeaderboardPanel.gameObject.SetActive(false);
    }

    public void GeneratePlayersList(List<PlayerData> players)
    {
        PlayersListData.Clear();
        PlayersListData = players;

        ClearPlayersList();

        // i is the 1-based rank in list order: for five players rows 1 to 3 use the First, Second
        // and Third prefabs and rows 4 and 5 use OtherPosition. The shown number comes from
        // player.Position, not from i.
        int i = 0;

        foreach (PlayerData player in PlayersListData)
        {
            i++;

            GameObject newScore;

            switch (i)
            {
                case 1:
                    newScore = Instantiate(FirstPosition);
                    break;
                case 2:
                    newScore = Instantiate(SecondPosition);
                    break;
                case 3:
                    newScore = Instantiate(ThirdPosition);
                    break;

                default:
                    newScore = Instantiate(OtherPosition);
                    break;
            }

            // Passing false keeps the prefab's local layout instead of its world position under
            // the new parent.
            newScore.transform.SetParent(PlayersList, false);

            // Each text child is found by name; a prefab without that child just leaves that field
            // unset.
            Transform nameTransform = newScore.transform.Find("name");
            if (nameTransform)
            {
                nameTransform.GetComponent<Text>().text = player.Name;
            }

            Transform scoreTransform = newScore.transform.Find("score");
            if (scoreTransform)
            {
                scoreTransform.GetComponent<Text>().text = player.Score.ToString();
            }

            Transform positionValue = newScore.transform.Find("Image/position");
            if (positionValue)
            {
                positionValue.GetComponent<Text>().text = player.Position.ToString();
            }

            Transform ProfilePicture = newScore.transform.Find("profile_mask/profile");

            // Started even when the picture child is missing; DisplayProfilePicture checks the
            // transform before using it.
            StartCoroutine(DisplayProfilePicture(player.ImageUrl, ProfilePicture));

            // The current player's row gets its own background and the message states their
            // position; if they are not in the list the message stays empty from SetTitle.
            if (PlayFabManager.instance.CurrentPlayerID == player.PlayerID)
            {
                newScore.GetComponent<Image>().sprite = CurrentPlayerBackground;
                PlayerMessage.text = "You came at position " + player.Position;
            }
            else
            {
                newScore.GetComponent<Image>().sprite = PlayerBackground;
            }
        }
    }

    private void ClearPlayersList()
    {
        // Destroy takes effect at the end of the frame, so removing children here does not disturb
        // this loop over them.
        foreach (Transform child in PlayersList)
        {
            Destroy(child.gameObject);
        }
    }

    private void SetTitle(string Mode)
    {
        // Clears the position message left by the previous board.
        PlayerMessage.text = string.Empty;

        // Only the three free mode keys set a title; any other key leaves the title text as it
        // was.
        if (Mode == "FreeModeEasy")
        {
            LeaderboardTitle.text = "Free Mode - Easy";
        }
        else if (Mode == "FreeModeMedium")
        {
            LeaderboardTitle.text = "Free Mode - Medium";
        }
        else if (Mode == "FreeModeHard")
        {
            LeaderboardTitle.text = "Free Mode - Hard";
        }
    }

    IEnumerator DisplayProfilePicture(string ImageURL, Transform RawImageTransform)
    {
        Debug.Log(ImageURL);
        // A null URL leaves the picture untouched; otherwise the coroutine waits for the download,
        // and the using block disposes the request afterward.
        if (ImageURL != null)
        {
            using (WWW www = new WWW(ImageURL))
            {
                yield return www;
                // The row may have been cleared while the picture loaded.
                if (RawImageTransform)
                {
                    RawImageTransform.GetComponent<RawImage>().texture = www.texture;
                }
            }
        }
    }

    public void ShowLogin()
    {
        LoginPanel.gameObject.SetActive(true);
    }

    public void HideLogin()
    {
        LoginPanel.gameObject.SetActive(false);

        // After login, reloads the global board, and marks its tab, if the panel is still open.
        if (LeaderboardPanel.gameObject.activeInHierarchy)
        {
            GetGlobalPlayersData();
        }
    }

    public void GetGlobalPlayersData()
    {
        Debug.Log("Global");
        // The outlines mark which tab is active; the request uses the mode key stored by
        // ShowLeaderboard.
        GlobalButton.GetComponent<Outline>().enabled = true;
        FriendsButton.GetComponent<Outline>().enabled = false;
        PlayFabManager.instance.GetGlobalLeaderboardPlayerList(LeaderboardMode);
    }

    public void GetFriendsPlayersData()
    {
        Debug.Log("Friends");
        GlobalButton.GetComponent<Outline>().enabled = false;
        FriendsButton.GetComponent<Outline>().enabled = true;
        PlayFabManager.instance.GetFriendsLeaderboardPlayerList(LeaderboardMode);
    }
}
