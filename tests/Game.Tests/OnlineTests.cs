/*
 * Checks the online features by starting the player with a login account passed in an environment
 * variable. It then reads the printed output and the playfab.json file that the player keeps in
 * the data folder. Several calls on one Game act as later starts of the same install.
 */
namespace Game.Tests;

public class OnlineTests
{
    private const string GameOverOnEasy = "click FreeMode\nclick Easy\n";

    [Fact]
    public void FacebookButtonLogsInAndOutAndTheLoginIsRestoredAtTheNextStart()
    {
        Game game = new Game();
        // Each of the three calls is a new player process on the same data folder. So the second
        // and third screens show whether the login was restored or the logout was kept.
        string login = game.Screens("click facebookButton\nwait 0.1\nshow\n", "Ada")[0];
        string[] next = game.Screens("wait 0.1\nshow\nclick facebookButton\nshow\n", "Ada");
        string last = game.Screens("show\n", "Ada")[0];
        string server = File.ReadAllText(Path.Combine(game.Data, "playfab.json"));

        string picture = "https://graph.facebook.com/563962055312539/picture?type=large";
        Assert.Contains("facebookButton [facebookLoggedIn] (button)\n    facebookText \"Ada\"\n    facebookProfileBorder\n      facebookProfileImage [picture " + picture + "]", login);
        Assert.Contains("\"DisplayName\":\"Ada\",\"AvatarUrl\":\"" + picture + "\"", server);
        Assert.Contains("facebookText \"Ada\"", next[0]);
        Assert.Contains("facebookButton [facebookLoggedOut] (button)\n    facebookText \"Challenge other players!\"\n  Share", next[1]);
        Assert.Contains("facebookText \"Challenge other players!\"", last);
    }

    [Fact]
    public void CancelledLoginLeavesThePlayerLoggedOut()
    {
        // An empty account name plays a cancelled login: the player must report the failure and
        // print no exception.
        string output = new Game().Play("click facebookButton\nwait 0.1\nshow\n", "");

        Assert.Contains("Facebook Auth Failed", output);
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("facebookButton [facebookLoggedOut] (button)\n    facebookText \"Challenge other players!\"", output);
    }

    [Fact]
    public void ResultsArePostedToTheBoardOfTheirSaveKeyOnlyWhenLoggedIn()
    {
        Game game = new Game();
        // The first run has no account, so posting its result is refused with the printed error,
        // while the local best of 5 is still saved. The second run logs in and ends with two
        // off-tower drops, posting 0 under FreeModeEasy.
        string refused = game.Play(GameOverOnEasy + Game.Drop() + Game.Drop(100) + "wait 1\nclick Menu\nclick FreeMode\nshow\n");
        game.Play("click facebookButton\n" + GameOverOnEasy + Game.Drop(100) + Game.Drop(100), "Ada");

        Assert.Contains("Error: Must be logged in to call this method\n", refused);
        Assert.Contains("Easy (button)\n    BestScore \"5\"", refused);
        Assert.Contains("\"Statistics\":{\"FreeModeEasy\":0}", File.ReadAllText(Path.Combine(game.Data, "playfab.json")));
    }

    [Fact]
    public void BoardsAskForLoginThenRankPlayersWithThePodiumAndThePlayerHighlighted()
    {
        Game game = new Game();
        string[] first = game.Screens("click FreeMode\nclick EasyLeaderboard\nshow\nclick Login\nwait 0.1\nshow\nclick HideLeaderboard\nclick Easy\n" + Game.Drop() + Game.Drop(100), "Ada");
        // The second start restores the first account, so the two clicks log it out and then log
        // the new one in. Its run of two landings scores 11, above the first account's 5.
        string[] second = game.Screens("click facebookButton\nclick facebookButton\n" + GameOverOnEasy + Game.Drop() + Game.Drop() + Game.Drop(100)
            + "wait 1\nclick Leaderboard\nwait 0.1\nshow\nclick FriendsButton\nwait 0.1\nshow\nkey escape\nshow\n", "Bob");

        Assert.Contains("LeaderboardTitle \"Free Mode - Easy\"", first[0]);
        Assert.Contains("\n  LoginPanel\n", first[0]);
        Assert.DoesNotContain("LoginPanel", first[1]);
        Assert.Contains("PlayersList\n  HideLeaderboard", first[1]);
        Assert.Contains("PlayerMessage \"You came at position 1\"", second[0]);
        Assert.Contains("GlobalButton (button) (outlined)", second[0]);
        Assert.Contains("PlayersList\n    FirstPosition(Clone) [CurrentPlayerBackground]\n      name \"Bob\"\n      score \"11\"\n      Image [FirstPosition]\n        position \"1\"", second[0]);
        Assert.Contains("    SecondPosition(Clone) [PlayerBackground]\n      name \"Ada\"\n      score \"5\"\n      Image [SecondPosition]\n        position \"2\"", second[0]);
        Assert.Contains("FriendsButton (button) (outlined)", second[1]);
        Assert.Contains("name \"Bob\"", second[1]);
        // The friends board lists only the current player here, so the other account's name is
        // absent.
        Assert.DoesNotContain("Ada", second[1]);
        Assert.DoesNotContain("LeaderboardPanel", second[2]);
        Assert.Contains("\nGameOverPanel\n", second[2]);
    }

    [Fact]
    public void ShareHandsTheSubjectAndTextToTheSharePlugIn()
    {
        string output = new Game().Play("click Share\n");

        Assert.Contains("\nI challenge you to beat me!\n\nDownload for Android:\n", output);
    }
}
