// Stand-in for the Facebook SDK (Facebook.Unity, Facebook.MiniJSON): signs in the account that the
// GAME_FACEBOOK setting names ("Player" by default; empty cancels) and answers the Graph API's "/me".
using System.Collections.Generic;
using System.Text.Json;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET
    }

    /// <summary>
    /// Only Error and RawResult are kept here. The SDK's IResult also has Cancelled and
    /// ResultDictionary, so here a cancelled login shows only in RawResult.
    /// </summary>
    public interface IResult
    {
        string Error { get; }

        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    internal class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }

        public string RawResult { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; internal set; }

        public string UserId { get; internal set; }
    }

    public static class FB
    {
        private static string account;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// Does nothing in this stub, where the SDK logs an app activation event.
        /// </summary>
        public static void ActivateApp()
        {
        }

        /// <summary>
        /// The permissions are ignored here, where the SDK asks the user to grant them.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            account = System.Environment.GetEnvironmentVariable("GAME_FACEBOOK") ?? "Player";
            // An empty setting is a user who cancels the login dialog: no token and no error.
            if (account.Length == 0)
            {
                callback?.Invoke(new Result { RawResult = "{\"cancelled\":true}" });
                return;
            }
            // The user id is a hash of the account name, the same on every run.
            ulong hash = 14695981039346656037;
            foreach (char c in account)
            {
                hash = (hash ^ c) * 1099511628211;
            }
            string id = (hash % 1000000000000000).ToString();
            AccessToken.CurrentAccessToken = new AccessToken { TokenString = "token-" + id, UserId = id };
            callback?.Invoke(new Result { RawResult = "{}" });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// Only "/me" is answered, and the method and form data are ignored, where the SDK sends
        /// any Graph path to the server. The callback runs before this returns, not when a response
        /// arrives.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Result result = new Result();
            if (!IsLoggedIn)
            {
                result.Error = "An active access token must be used to query information about the current user.";
            }
            else if (query != "/me")
            {
                result.Error = "Unsupported request: " + query;
            }
            else
            {
                string id = AccessToken.CurrentAccessToken.UserId;
                result.RawResult = JsonSerializer.Serialize(new Dictionary<string, string> { { "name", account }, { "id", id } });
            }
            callback?.Invoke(result);
        }
    }
}

namespace Facebook.MiniJSON
{
    /// <summary>
    /// Parses JSON into dictionaries, lists, strings, numbers (long or double) and booleans; null
    /// when the text is not JSON.
    /// </summary>
    public static class Json
    {
        /// <summary>
        /// A null string throws here, where MiniJSON returns null.
        /// </summary>
        public static object Deserialize(string json)
        {
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    return Convert(document.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object Convert(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> members = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        members[property.Name] = Convert(property.Value);
                    }
                    return members;
                case JsonValueKind.Array:
                    List<object> items = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        items.Add(Convert(item));
                    }
                    return items;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    return element.TryGetInt64(out long whole) ? whole : element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
