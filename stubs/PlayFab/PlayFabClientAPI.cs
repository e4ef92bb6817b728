// Stand-in for the PlayFab client SDK and the game's server (PlayFab, PlayFab.ClientModels): keeps
// accounts by Facebook token, display names, avatar URLs and each statistic's highest value in
// playfab.json in the data folder, and answers every call through its callbacks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;

namespace PlayFab
{
    public class PlayFabError
    {
        public string ErrorMessage;

        public string GenerateErrorReport()
        {
            return ErrorMessage;
        }
    }

    /// <summary>
    /// Every callback here runs before the call returns, where the SDK runs it only after the web
    /// request completes, so a caller sees the result at once.
    /// </summary>
    public static class PlayFabClientAPI
    {
        private class Account
        {
            public string PlayFabId { get; set; }
            public string FacebookToken { get; set; }
            public string DisplayName { get; set; }
            public string AvatarUrl { get; set; }
            public Dictionary<string, int> Statistics { get; set; } = new Dictionary<string, int>();
        }

        private static string playFabId;

        private static string FilePath
        {
            get { return Path.Combine(UnityEngine.PlayerPrefs.DataFolder, "playfab.json"); }
        }

        private static List<Account> Load()
        {
            return File.Exists(FilePath) ? JsonSerializer.Deserialize<List<Account>>(File.ReadAllText(FilePath)) : new List<Account>();
        }

        private static void Save(List<Account> accounts)
        {
            Directory.CreateDirectory(UnityEngine.PlayerPrefs.DataFolder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(accounts));
        }

        /// <summary>
        /// Runs a call that needs a login on the signed-in account and saves what it changed; with
        /// no login it answers through the error callback and returns false.
        /// </summary>
        private static bool AsPlayer(ErrorCallback errorCallback, Action<Account, List<Account>> call)
        {
            if (!IsClientLoggedIn())
            {
                errorCallback?.Invoke(new PlayFabError { ErrorMessage = "Must be logged in to call this method" });
                return false;
            }
            List<Account> accounts = Load();
            call(accounts.First(a => a.PlayFabId == playFabId), accounts);
            Save(accounts);
            return true;
        }

        public static bool IsClientLoggedIn()
        {
            return playFabId != null;
        }

        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, ErrorCallback errorCallback)
        {
            List<Account> accounts = Load();
            Account account = accounts.FirstOrDefault(a => a.FacebookToken == request.AccessToken);
            if (string.IsNullOrEmpty(request.AccessToken) || account == null && request.CreateAccount != true)
            {
                errorCallback?.Invoke(new PlayFabError { ErrorMessage = "User not found for this Facebook access token" });
                return;
            }
            if (account == null)
            {
                account = new Account { PlayFabId = (accounts.Count + 1).ToString("X16"), FacebookToken = request.AccessToken };
                accounts.Add(account);
                Save(accounts);
            }
            playFabId = account.PlayFabId;
            resultCallback?.Invoke(new LoginResult { PlayFabId = playFabId });
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, ErrorCallback errorCallback)
        {
            // Any name is stored here, where PlayFab rejects a display name shorter than 3 or
            // longer than 25 characters.
            if (AsPlayer(errorCallback, (player, accounts) => player.DisplayName = request.DisplayName))
            {
                resultCallback?.Invoke(new UpdateUserTitleDisplayNameResult());
            }
        }

        public static void UpdateAvatarUrl(UpdateAvatarUrlRequest request, Action<EmptyResult> resultCallback, ErrorCallback errorCallback)
        {
            if (AsPlayer(errorCallback, (player, accounts) => player.AvatarUrl = request.ImageUrl))
            {
                resultCallback?.Invoke(new EmptyResult());
            }
        }

        /// <summary>
        /// Each statistic keeps the highest value it was sent.
        /// </summary>
        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, ErrorCallback errorCallback)
        {
            bool done = AsPlayer(errorCallback, (player, accounts) =>
            {
                foreach (StatisticUpdate update in request.Statistics)
                {
                    // Keeping the maximum is fixed here, where PlayFab applies the aggregation
                    // method set for the statistic on the server, Last by default.
                    player.Statistics[update.StatisticName] = player.Statistics.TryGetValue(update.StatisticName, out int best) ? Math.Max(best, update.Value) : update.Value;
                }
            });
            if (done)
            {
                resultCallback?.Invoke(new UpdatePlayerStatisticsResult());
            }
        }

        /// <summary>
        /// Ranks the players that have the statistic from the highest value, Position from 0.
        /// </summary>
        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, ErrorCallback errorCallback)
        {
            GetLeaderboardResult result = null;
            if (AsPlayer(errorCallback, (player, accounts) => result = Rank(accounts, request.StatisticName, request.MaxResultsCount, request.ProfileConstraints)))
            {
                resultCallback?.Invoke(result);
            }
        }

        /// <summary>
        /// There are no friend lists here, so the board ranks the player alone.
        /// </summary>
        public static void GetFriendLeaderboard(GetFriendLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, ErrorCallback errorCallback)
        {
            GetLeaderboardResult result = null;
            if (AsPlayer(errorCallback, (player, accounts) => result = Rank(new List<Account> { player }, request.StatisticName, request.MaxResultsCount, request.ProfileConstraints)))
            {
                resultCallback?.Invoke(result);
            }
        }

        private static GetLeaderboardResult Rank(List<Account> accounts, string statisticName, int? maxResultsCount, PlayerProfileViewConstraints constraints)
        {
            // Ranking always starts at the top, since the request has no StartPosition. With no
            // maximum given, 100 entries are taken, where PlayFab's default is 10. Of the profile
            // constraints only ShowAvatarUrl is read, and DisplayName is filled either way.
            List<Account> ranked = accounts.Where(a => a.Statistics.ContainsKey(statisticName)).OrderByDescending(a => a.Statistics[statisticName]).Take(maxResultsCount ?? 100).ToList();
            return new GetLeaderboardResult
            {
                Leaderboard = ranked.Select((a, position) => new PlayerLeaderboardEntry
                {
                    PlayFabId = a.PlayFabId,
                    DisplayName = a.DisplayName,
                    StatValue = a.Statistics[statisticName],
                    Position = position,
                    Profile = new PlayerProfileModel { AvatarUrl = constraints != null && constraints.ShowAvatarUrl ? a.AvatarUrl : null }
                }).ToList()
            };
        }
    }
}

namespace PlayFab.ClientModels
{
    public class LoginWithFacebookRequest
    {
        public bool? CreateAccount;
        public string AccessToken;
    }

    public class LoginResult
    {
        public string PlayFabId;
    }

    public class UpdateUserTitleDisplayNameRequest
    {
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult
    {
    }

    public class UpdateAvatarUrlRequest
    {
        public string ImageUrl;
    }

    public class EmptyResult
    {
    }

    public class StatisticUpdate
    {
        public string StatisticName;
        public int Value;
    }

    public class UpdatePlayerStatisticsRequest
    {
        public List<StatisticUpdate> Statistics;
    }

    public class UpdatePlayerStatisticsResult
    {
    }

    public class PlayerProfileViewConstraints
    {
        public bool ShowAvatarUrl;
        public bool ShowDisplayName;
    }

    public class GetLeaderboardRequest
    {
        public int? MaxResultsCount;
        public string StatisticName;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class GetFriendLeaderboardRequest
    {
        public int? MaxResultsCount;
        public string StatisticName;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class PlayerProfileModel
    {
        public string AvatarUrl;
    }

    public class PlayerLeaderboardEntry
    {
        public string PlayFabId;
        public string DisplayName;
        public int StatValue;
        public int Position;
        public PlayerProfileModel Profile;
    }

    public class GetLeaderboardResult
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }
}
