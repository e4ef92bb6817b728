/*
 * Links a Facebook login to a PlayFab account and reads and writes PlayFab leaderboards. Login
 * runs as a chain of callbacks: SDK init, a Facebook login with the public profile permission, a
 * PlayFab login using the Facebook access token, then a Graph "/me" query that fills the player
 * name and picture address and pushes them to PlayFab. The "FacebookLogin" preference remembers
 * the choice, so Start can resume the login on the next launch. The leaderboard methods need a
 * PlayFab client session, and they pass the entries they receive to LeaderboardManager.
 */
using PlayFab;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using PlayFab.ClientModels;
using System;
using Facebook.Unity;
using System.Linq;

public class PlayFabManager : MonoBehaviour
{
	/// <summary>
	/// Set from the PlayFab login result; it stays empty until OnPlayfabFacebookAuthComplete runs.
	/// </summary>
	public string CurrentPlayerID;

	/// <summary>
	/// These two fields are only filled by the Graph query callback, so they are null until that
	/// query has returned.
	/// </summary>
	private string CurrentPlayerName;
	private string CurrentPlayerImageUrl;

	private GameController game;

	/// <summary>
	/// This is assigned in Start, not Awake, so a script that reads it before this object's Start
	/// sees null.
	/// </summary>
	public static PlayFabManager instance;

	private void Awake()
	{
	}

	public void Start()
	{
		instance = this;

		// GameController.instance must already be set at this point, because every UI update below
		// goes through game.
		game = GameController.instance;

		// Logging back in
		if (FB.IsLoggedIn)
		{
			UpdateProfileUI();
		}
		else if (PlayerPrefs.GetInt("FacebookLogin", 0) == 1)
		{
			// The stored flag is 1 only after an earlier login was started and not followed by a
			// logout, so this resumes that session's login.
			FacebookLogin();
		}
	}

	#region Facebook Login

	public void FacebookLogin()
	{
		// Logout
		if (FB.IsLoggedIn)
		{
			// Clearing the flag first means the next Start will not log in again automatically.
			PlayerPrefs.SetInt("FacebookLogin", 0);
			FB.LogOut();
			game.facebookButton.GetComponent<Image>().sprite = game.facebookLoggedOut;
			game.facebookProfileBorder.gameObject.SetActive(false);
			game.facebookText.text = "Challenge other players!";
		}
		// Login
		else
		{
			// The flag is set before initialization finishes, so a launch that follows a failed or
			// cancelled login still tries again.
			PlayerPrefs.SetInt("FacebookLogin", 1);
			if (!FB.IsInitialized)
			{
				FB.Init(() =>
				{
					if (FB.IsInitialized)
					{
						FB.ActivateApp();
						OnFacebookInitialized();
					}
					else
					{
						Debug.LogError("Couldn't initialize");
					}
				},
				isGameShown =>
				{
					if (!isGameShown)
					{
						// The SDK reports here when it hides or shows the game, and timeScale 0 or
						// 1 pauses or resumes play to match.
						Time.timeScale = 0;
					}
					else
					{
						Time.timeScale = 1;
					}
				});
			}
			else
			{
				FB.ActivateApp();
				OnFacebookInitialized();
			}
		}
	}

	public void UpdateProfileUI()
	{
		game.facebookButton.GetComponent<Image>().sprite = game.facebookLoggedIn;
		game.facebookText.text = CurrentPlayerName;

		StartCoroutine(DisplayProfilePicture());

		LeaderboardManager.instance.HideLogin();
	}

	IEnumerator DisplayProfilePicture()
	{
		using (WWW www = new WWW(CurrentPlayerImageUrl))
		{
			yield return www;

			game.facebookProfileImage.GetComponent<RawImage>().texture = www.texture;
			game.facebookProfileBorder.gameObject.SetActive(true);
		}
	}

	private void OnFacebookInitialized()
	{
		Debug.Log("Logging into Facebook...");

		// Any existing session is ended first, so the login dialog always produces a fresh token.
		if (FB.IsLoggedIn) { FB.LogOut(); }
		var perms = new List<string>() { "public_profile" };
		FB.LogInWithReadPermissions(perms, OnFacebookLoggedIn);
	}

	private void OnFacebookLoggedIn(ILoginResult result)
	{
		// A null result is treated as success, so the token is read from the current access token
		// rather than the result; a cancelled login leaves no token and counts as failed.
		if ((result == null || string.IsNullOrEmpty(result.Error)) && FB.IsLoggedIn)
		{
			// CreateAccount makes PlayFab open a new player account the first time this Facebook
			// token is seen.
			var request = new LoginWithFacebookRequest { CreateAccount = true, AccessToken = AccessToken.CurrentAccessToken.TokenString };
			PlayFabClientAPI.LoginWithFacebook(request, OnPlayfabFacebookAuthComplete, OnPlayfabFacebookAuthFailed);

			// This runs before PlayFab answers, so on a first login the name and picture fields
			// are still null here. They are shown again at the end of the Graph callback.
			UpdateProfileUI();
		}
		else
		{
			Debug.Log("Facebook Auth Failed: " + result.Error + "\n" + result.RawResult);
		}
	}

	private void OnPlayfabFacebookAuthComplete(LoginResult result)
	{
		Debug.Log("PlayFab Facebook Auth Complete.");

		CurrentPlayerID = result.PlayFabId;

		// Getting profile pic and name
		FB.API("/me", HttpMethod.GET, (IGraphResult queryResult) =>
		{
			// The Graph response is raw JSON, parsed with the SDK's MiniJSON into a string-keyed
			// dictionary. The "name" and "id" entries are then cast to string.
			Dictionary<string, object> dict = (Dictionary<string, object>) Facebook.MiniJSON.Json.Deserialize(queryResult.RawResult);

			string FbName = (string) dict["name"];
			string FbId = (string) dict["id"];

			// The picture address is built from the Facebook id rather than taken from the
			// response, and it asks for the large size.
			string profilePictureUrl = "https://graph.facebook.com/" + FbId + "/picture?type=large";

			CurrentPlayerName = FbName;
			CurrentPlayerImageUrl = profilePictureUrl;

			UpdateProfileUI();

			var displayNameRequest = new UpdateUserTitleDisplayNameRequest { DisplayName = FbName };
			// Both PlayFab profile updates run without waiting and without acting on their
			// results, so a failure here is silent.
			PlayFabClientAPI.UpdateUserTitleDisplayName(displayNameRequest, (UpdateUserTitleDisplayNameResult updateResult) =>{}, (PlayFab.PlayFabError updateError) =>{});

			var avatarRequest = new UpdateAvatarUrlRequest { ImageUrl = profilePictureUrl };
			PlayFabClientAPI.UpdateAvatarUrl(avatarRequest, (EmptyResult updateResult) =>{}, (PlayFab.PlayFabError updateError) =>{});
		}, null);
	}

	private void OnPlayfabFacebookAuthFailed(PlayFabError error)
	{
		Debug.Log("PlayFab Facebook Auth Failed: " + error.GenerateErrorReport());
	}

	#endregion Facebook Login

	#region Leaderboards

	/// <summary>
	/// The leaderboard name is used directly as the PlayFab statistic name, and one value is sent
	/// per call.
	/// </summary>
	public void UpdatePlayerLeaderboard(string LeaderboardName, int Score)
	{
		UpdatePlayerStatisticsRequest statRequest = new UpdatePlayerStatisticsRequest
		{
			Statistics = new List<StatisticUpdate>
			{
				new StatisticUpdate{ StatisticName = LeaderboardName, Value = Score}
			}
		};
		PlayFabClientAPI.UpdatePlayerStatistics(statRequest, (UpdatePlayerStatisticsResult result) =>
		{
			Debug.Log("User statistics updated");
		}, 
		(PlayFabError error) =>
		{
			Debug.LogError(error.GenerateErrorReport());
		});
	}

	public List<PlayerData> GetGlobalLeaderboardPlayerList(string LeaderboardName)
	{
		Debug.Log(LeaderboardName);

		// With no PlayFab session, the login panel is shown and null is returned, so callers must
		// handle null.
		if (!IsLoggedIn()) 
		{
			LeaderboardManager.instance.ShowLogin();
			return null;
		}

		List<PlayerData> players = new List<PlayerData>();

		GetLeaderboardRequest request = new GetLeaderboardRequest
		{
			MaxResultsCount = 100,
			StatisticName = LeaderboardName,
			ProfileConstraints = new PlayerProfileViewConstraints() {ShowAvatarUrl = true, ShowDisplayName = true}
		};

		PlayFabClientAPI.GetLeaderboard(request, (GetLeaderboardResult result) =>
		{
			Debug.Log("User statistics retrieved");

			Debug.Log(result.Leaderboard.Count);

			foreach(PlayerLeaderboardEntry entry in result.Leaderboard)
			{
				// PlayFab positions start at 0, so 1 is added to give a rank that starts at 1. The
				// top entry, Position 0, shows as 1.
				PlayerData player = new PlayerData()
				{
					Name = entry.DisplayName,
					PlayerID = entry.PlayFabId,
					Position = entry.Position + 1,
					Score = entry.StatValue,
					ImageUrl = entry.Profile.AvatarUrl
				};

				players.Add(player);
			}

			LeaderboardManager.instance.GeneratePlayersList(players);

		}, (PlayFab.PlayFabError error) =>
		{
			Debug.LogError(error.GenerateErrorReport());
		}
		);

		// The list is returned while the request is still pending, so it starts empty. It fills
		// only when the callback runs, and that callback also hands it to GeneratePlayersList.
		return players;
	}

	public List<PlayerData> GetFriendsLeaderboardPlayerList(string LeaderboardName)
	{
		// Unlike the global version, this returns null without showing the login panel.
		if (!IsLoggedIn()) { return null; }

		List<PlayerData> players = new List<PlayerData>();

		GetFriendLeaderboardRequest request = new GetFriendLeaderboardRequest
		{
			StatisticName = LeaderboardName,
			MaxResultsCount = 100,
			ProfileConstraints = new PlayerProfileViewConstraints() {ShowAvatarUrl = true, ShowDisplayName = true}
		};

		PlayFabClientAPI.GetFriendLeaderboard(request, (GetLeaderboardResult result) =>
		{
			Debug.Log("User statistics retrieved");

			Debug.Log(result.Leaderboard.Count);

			foreach(PlayerLeaderboardEntry entry in result.Leaderboard)
			{
				PlayerData player = new PlayerData()
				{
					Name = entry.DisplayName,
					PlayerID = entry.PlayFabId,
					Position = entry.Position + 1,
					Score = entry.StatValue,
					ImageUrl = entry.Profile.AvatarUrl
				};

				players.Add(player);
			}

			LeaderboardManager.instance.GeneratePlayersList(players);

		}, (PlayFab.PlayFabError error) =>
		{
			Debug.LogError(error.GenerateErrorReport());
		}
		);

		return players;
	}

	bool IsLoggedIn()
	{
		// This is true only while the PlayFab client holds a session, which exists after
		// LoginWithFacebook succeeds.
		if (PlayFabClientAPI.IsClientLoggedIn()) { return true; }
		else return false;
	}

	#endregion Leaderboards
}
