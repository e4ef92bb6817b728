/*
 * Drives level and challenge runs through the player and checks the printed screens, the saved
 * bests and which entries unlock. Scripts seed preferences with Game.Save before the player
 * starts, mostly a score for the previous entry so that a locked one opens. Results are read after
 * Menu returns to the selection list.
 */
namespace Game.Tests;

public class LevelTests
{
    [Fact]
    public void LevelGoalRunsTheStabilityCheckThenCompletesSavesTheShortestTimeAndUnlocksTheNext()
    {
        Game game = new Game();
        game.Save("Level1Time", "f100");

        // Level2 is still locked, so its click is ignored and Level1 opens. The first Pause is
        // ignored while the start panel is up; only after Start does Pause open its panel.
        string[] screens = game.Screens("click Levels\nclick Level2\nclick Level1\nclick Pause\nshow\nclick Start\nclick Pause\nshow\nclick Resume\n"
            + Game.Repeat(Game.Drop(), 3) + "wait 2\nclick Pause\nshow\nwait 6\nclick Pause\nshow\nclick Menu\nclick Levels\nshow\n");

        Assert.Contains("scene Level1,", screens[0]);
        Assert.Contains("LevelModeStartTitle \"Level / 1\"\n  LevelModeStartDescription \"Stack 3 stones / Good Luck!\"", screens[0]);
        Assert.DoesNotContain("PausePanel", screens[0]);
        Assert.Contains("\nPausePanel\n", screens[1]);
        Assert.DoesNotContain("LevelModeStartPanel", screens[1]);
        Assert.Contains("LevelModeStoneCounter \"3\"", screens[2]);
        // Two seconds after the third landing, the stability check is running with its counter at
        // 4; the fill is matched as any decimal.
        Assert.Matches(@"LevelModeStableCheckFill \[StableCheckFill, fill 0\.\d+\]\n    LevelModeStableCheckCounter ""4""", screens[2]);
        Assert.DoesNotContain("PausePanel", screens[2]);
        // Six more seconds complete the level, after which the Pause click is refused.
        Assert.Contains("\nLevelModeCompletePanel\n  NextLevelButton (button)\n  Restart", screens[3]);
        Assert.DoesNotContain("LevelModeStableCheck", screens[3]);
        Assert.DoesNotContain("PausePanel", screens[3]);
        // The saved 100 is replaced by the shorter run time. The bests fit five points a stone
        // plus one a metre: three stones at 2 m give 17.
        Assert.Contains("Level1 (button)\n    BestScore \"17\"\n    BestStoneCount \"3\"\n    BestHeightCount \"2 m.\"\n    BestTime \"0:05:", screens[4]);
        Assert.Contains("Level2 (button)\n", screens[4]);
        Assert.Contains("Level3 (button, locked)", screens[4]);
    }

    [Fact]
    public void LockedLevelDoesNotReactToAClick()
    {
        string output = new Game().Play("click Levels\nclick Level2\nshow\n");

        Assert.Contains("Level2 is locked.", output);
        Assert.Contains("scene Main,", output);
        Assert.Contains("\nLevelSelectionPanel\n", output);
    }

    [Fact]
    public void TimeAttackEndsWithTheTimeUpTextWhenTheCountdownReachesZero()
    {
        Game game = new Game();
        game.Save("Level2Score", "i5");

        // The saved Level2 score unlocks Level3, whose countdown starts at 0:20:00. After 21.5 s
        // of waiting it has passed zero, yet it reads 0:00:00.
        string[] screens = game.Screens("click Levels\nclick Level3\nshow\nclick Start\nwait 21.5\nshow\n");

        Assert.Contains("LevelModeTime \"0:20:00\"", screens[0]);
        Assert.Contains("LevelModeTime \"0:00:00\"", screens[1]);
        Assert.Contains("\nLevelGameOverPanel\n  LevelGameOverDescription \"Time up... /  / Try Again", screens[1]);
    }

    [Fact]
    public void LastLevelShowsTheNewLevelsMessageAndTimeAttackKeepsTheLongestTimeLeft()
    {
        Game game = new Game();
        game.Save("Level4Score", "i5");
        game.Save("Level5Time", "f3");

        // The saved Level4 score unlocks Level5. Its saved best of 3 is replaced by the run's
        // larger figure, since time attack keeps the longest time left.
        string[] screens = game.Screens("click Levels\nclick Level5\nclick Start\n" + Game.Repeat(Game.Drop(), 5) + "wait 8\nshow\nclick Menu\nclick Levels\nshow\n");

        Assert.Contains("\nLevelModeCompletePanel\n  NewLevelsMessage \"More coming soon!\"\n", screens[0]);
        Assert.Contains("Level5 (button)\n    BestScore \"29\"\n    BestStoneCount \"5\"\n    BestHeightCount \"4 m.\"\n    BestTime \"0:20:", screens[1]);
    }

    [Fact]
    public void StoneOnTheGroundEndsTheLevelWithTheFallDownText()
    {
        string screen = new Game().Screens("click Levels\nclick Level1\nclick Start\n" + Game.Drop(100) + "wait 1\nshow\n")[0];

        Assert.Contains("\nLevelGameOverPanel\n  LevelGameOverDescription \"Your tower fall down /  / Try Again", screen);
    }

    [Fact]
    public void ChallengeReachesItsHeightSavesItsBestsAndOpensTheNext()
    {
        Game game = new Game();
        game.Save("Challenge1Time", "f100");

        string[] screens = game.Screens("click Challenges\nclick Challenge1\nshow\nclick Start\n" + Game.Repeat(Game.Drop(), 5) + "wait 8\nshow\nclick Menu\nclick Challenges\nshow\nclick Challenge2\nshow\n");

        // Each start panel shows the entry's number and goal. Challenge1 asks for 4 m, which five
        // stones reach in the next screen.
        Assert.Contains("ChallengeModeStartTitle \"Challenge / 1\"\n  ChallengeModeStartDescription \"Build a tower 4 m high / Good Luck!\"", screens[0]);
        Assert.Contains("ChallengeModeHeightCounter \"4 m.\"", screens[1]);
        Assert.Contains("\nChallengeModeCompletePanel\n  NextChallengeButton (button)\n  Restart", screens[1]);
        Assert.Contains("Challenge1 (button)\n    BestScore \"29\"\n    BestStoneCount \"5\"\n    BestHeightCount \"4 m.\"\n    BestTime \"0:09:", screens[2]);
        Assert.Contains("Challenge2 (button)\n", screens[2]);
        Assert.Contains("Challenge3 (button, locked)", screens[2]);
        Assert.Contains("ChallengeModeStartTitle \"Challenge / 2\"", screens[3]);
    }

    [Fact]
    public void LastChallengeShowsTheNewChallengesMessage()
    {
        Game game = new Game();
        game.Save("Challenge2Score", "i5");

        // Nine drops build the 8 m that the last challenge needs, one stone more than metres, as
        // in the other runs.
        string screen = game.Screens("click Challenges\nclick Challenge3\nclick Start\n" + Game.Repeat(Game.Drop(), 9) + "wait 8\nshow\n")[0];

        Assert.Contains("ChallengeModeHeightCounter \"8 m.\"", screen);
        Assert.Contains("\nChallengeModeCompletePanel\n  NewChallengesMessage \"More coming soon!\"\n", screen);
    }

    [Theory]
    [InlineData("Levels\nclick Level1", "LevelModeTime \"0:02:")]
    [InlineData("Levels\nclick Level3", "LevelModeTime \"0:17:")]
    [InlineData("Challenges\nclick Challenge1", "ChallengeModeTime \"0:02:")]
    public void TimersCountRealSecondsAtSixtyFramesASecond(string open, string time)
    {
        Game game = new Game { Step = "0.0166667" };
        // The Level2 score is saved in every case but only matters for Level3. Level3 counts down
        // from 0:20, so 2.5 s leave 0:17; the others count up to 0:02.
        game.Save("Level2Score", "i5");

        string screen = game.Screens("click " + open + "\nclick Start\nwait 2.5\nshow\n")[0];

        Assert.Contains(time, screen);
    }

    [Theory]
    [InlineData("Levels\nclick Level1", "LevelModeOverviewSwitchButton")]
    [InlineData("Challenges\nclick Challenge1", "ChallengeModeOverviewSwitchButton")]
    public void OverviewButtonWorksInLevelsAndChallenges(string open, string button)
    {
        string screen = new Game().Screens("click " + open + "\nclick Start\nclick " + button + "\nshow\n")[0];

        Assert.Contains("overview camera on", screen);
        Assert.Contains(button + " [OverviewCameraOn]", screen);
    }
}
