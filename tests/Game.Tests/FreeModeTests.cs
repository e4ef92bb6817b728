/*
 * Drives the player through free-mode runs and checks the printed screens. Each test feeds a
 * command script to Game.Screens, which starts a player process with a fixed seed and its own data
 * folder, then returns what each "show" printed, in order. Expected values follow from the
 * scripted waits, since every drop is a press, a release and a two-second wait. Tests that save
 * preferences first, or call Screens twice on one Game, rely on that folder lasting between player
 * starts.
 */
namespace Game.Tests;

public class FreeModeTests
{
    [Fact]
    public void HeldStoneFollowsThePointerAndLandingsRaiseTheCountersAndTheCamera()
    {
        // The move from (360, 1000) to (460, 900) while pressed shifts the held stone to x 1.00
        // before release. Five more drops follow for six stones and twelve seconds of waits, which
        // screens[3] checks as "0:12:".
        string[] screens = new Game().Screens("click FreeMode\nclick Easy\nshow\npress 360 1000\nmove 460 900\nshow\nrelease\nwait 2\nshow\n" + Game.Repeat(Game.Drop(), 5) + "show\n");

        string[] previews = screens.Select(s => s.Split("FreeModeStoneImage [")[1].Split(']')[0]).ToArray();
        Assert.NotEqual(previews[0], previews[1]);
        Assert.Contains(previews[0] + "(Clone) (Stone) at (1.00, 5.10)\n", screens[1]);
        Assert.Contains("FreeModeStoneCounter \"1\"", screens[2]);
        Assert.Contains("FreeModeHeightCounter \"0 m.\"", screens[2]);
        Assert.Contains("FreeModeScoreCounter \"5\"", screens[2]);
        Assert.Contains("camera at y 1.00,", screens[2]);
        Assert.Contains(previews[0] + "(Clone) (Stone) at (1.00, -3.50), sound played 1 time(s)\n", screens[3]);
        Assert.Contains(previews[1] + "(Clone) (Stone) at (0.00, -2.50)", screens[3]);
        // The expected counters fit five points a stone plus one a metre: one stone at 0 m gives
        // 5, and six stones at 5 m give 35.
        Assert.Contains("FreeModeStoneCounter \"6\"", screens[3]);
        Assert.Contains("FreeModeHeightCounter \"5 m.\"", screens[3]);
        Assert.Contains("FreeModeScoreCounter \"35\"", screens[3]);
        Assert.Contains("FreeModeTime \"0:12:", screens[3]);
        Assert.Matches(@"camera at y 1\.[1-4]\d", screens[3]);
    }

    [Fact]
    public void StoneOnTheGroundEndsTheRunSavesTheBestsAndRestartBeginsAgain()
    {
        Game game = new Game();
        // The saved Medium best of 50 outranks this run's 5, so the later menu must still show 50,
        // while the stone count and the time come from the run.
        game.Save("FreeModeMediumScore", "i50");

        string[] screens = game.Screens("click FreeMode\nclick Medium\n" + Game.Drop() + "press 100 1000\nrelease\nwait 1.6\nshow\nwait 1\nshow\nclick Restart\nshow\nclick Pause\nclick Menu\nclick FreeMode\nshow\n");

        Assert.Contains("StoneDestruction(Clone) at (-2.60, -4.50)", screens[0]);
        Assert.DoesNotContain("GameOverPanel", screens[0]);
        Assert.Contains("\nGameOverPanel\n", screens[1]);
        Assert.Contains("FreeModeScoreCounter \"5\"", screens[1]);
        Assert.DoesNotContain("GameOverPanel", screens[2]);
        Assert.Contains("FreeModeStoneCounter \"0\"", screens[2]);
        Assert.Contains("FreeModeScoreCounter \"0\"", screens[2]);
        Assert.DoesNotContain("(Stone)", screens[2]);
        Assert.Contains("Medium (button)\n    BestScore \"50\"\n    BestStoneCount \"1\"\n    BestHeightCount \"0 m.\"\n    BestTime \"0:03:", screens[3]);
    }

    [Fact]
    public void RewardedVideoResumesTheRunAndForgivesFallsDuringTheCooldown()
    {
        string[] screens = new Game().Screens("click FreeMode\nclick Medium\n" + Game.Drop() + Game.Drop(100) + "wait 1\nclick Video\n" + Game.Drop(100) + "wait 1\nshow\nwait 8\n" + Game.Drop(100) + "wait 1\nshow\n");

        Assert.DoesNotContain("GameOverPanel", screens[0]);
        Assert.Contains("FreeModeScoreCounter \"5\"", screens[0]);
        // Three seconds of the cooldown have passed here, two in the drop's wait and one after it.
        // So 7 remain and the fill is 0.70, which is 7 of a ten-second span.
        Assert.Contains("FreeModeCoolDownFill [CoolDownFill, fill 0.70]\n    FreeModeCoolDownCounter \"7\"", screens[0]);
        Assert.Contains("\nGameOverPanel\n", screens[1]);
        Assert.DoesNotContain("FreeModeCoolDown\n", screens[1]);
    }

    [Fact]
    public void TimerCountsRealSecondsAtSixtyFramesASecond()
    {
        string screen = new Game { Step = "0.0166667" }.Screens("click FreeMode\nclick Easy\nwait 2.5\nshow\n")[0];

        Assert.Contains("FreeModeTime \"0:02:", screen);
    }

    [Fact]
    public void PauseStopsTimeUntilResumedAndIsRefusedOnceTheRunIsOver()
    {
        // Escape toggles pause during play: after Resume it pauses again at one second, and the
        // next escape resumes, so one more second reaches 0:02. Once the off-tower drop ends the
        // run, both Pause and escape are refused.
        string[] screens = new Game().Screens("click FreeMode\nclick Easy\nwait 1\nclick Pause\nshow\nwait 2\nshow\nclick Resume\nkey escape\nshow\nkey escape\nwait 1\nshow\n" + Game.Drop(100) + "wait 1\nclick Pause\nkey escape\nshow\n");

        Assert.Contains(", paused\n", screens[0]);
        Assert.Contains("\nFreeModePanel\n", screens[0]);
        Assert.Contains("\nPausePanel\n", screens[0]);
        Assert.Equal(screens[0], screens[1]);
        Assert.Contains("\nPausePanel\n", screens[2]);
        Assert.Contains("FreeModeTime \"0:01:0", screens[2]);
        Assert.DoesNotContain("PausePanel", screens[3]);
        Assert.Contains("FreeModeTime \"0:02:0", screens[3]);
        Assert.DoesNotContain("PausePanel", screens[4]);
        Assert.Contains("\nGameOverPanel\n", screens[4]);
    }

    [Fact]
    public void OverviewButtonTogglesTheOverviewCameraAndItsSprite()
    {
        string[] screens = new Game().Screens("click FreeMode\nclick Hard\nclick OverviewSwitchButton\nshow\nclick OverviewSwitchButton\nshow\n");

        Assert.Contains("overview camera on", screens[0]);
        Assert.Contains("OverviewSwitchButton [OverviewCameraOn]", screens[0]);
        Assert.Contains("overview camera off", screens[1]);
        Assert.Contains("OverviewSwitchButton [OverviewCameraOff]", screens[1]);
    }

    [Fact]
    public void SoundSwitchMutesEverySourceSurvivesARestartAndSilencesLandings()
    {
        Game game = new Game();
        string[] first = game.Screens("click FreeMode\nclick Easy\nshow\nclick Pause\nclick Sound\nshow\n");
        // The second Screens call starts a new player on the same data folder. Its first screen
        // shows that the muted setting was kept, though no music plays yet.
        string[] second = game.Screens("show\nclick FreeMode\nclick Easy\n" + Game.Drop() + "show\n");

        Assert.Contains("music: GameClip at volume 0.25\n", first[0]);
        Assert.Contains("music: GameClip at volume 0.25, muted\n", first[1]);
        Assert.Contains("Sound [SoundOff] (button)", first[1]);
        Assert.Contains("music: none, muted\n", second[0]);
        Assert.Contains("Sound [SoundOff] (button)", second[0]);
        // The regex needs a line break right after the position, so the landing line must lack the
        // "sound played" note that unmuted landings print.
        Assert.Matches(@"\(Stone\) at \(0\.00, -3\.50\)\n", second[1]);
    }
}
