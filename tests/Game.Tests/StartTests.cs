/*
 * Checks the main menu, its selection panels, quitting, and the scenery of a mode scene, each from
 * a fresh player.
 */
namespace Game.Tests;

public class StartTests
{
    [Fact]
    public void StartShowsTheMainMenuWithItsMusic()
    {
        string screen = new Game().Screens("show\n")[0];

        Assert.Contains("\nMainPanel\n", screen);
        Assert.DoesNotContain("SelectionPanel", screen);
        Assert.Contains("music: MenuClip at volume 0.5\n", screen);
        Assert.Contains("Sound [SoundOn] (button)", screen);
    }

    [Fact]
    public void MenuButtonsOpenEachSelectionWithBestsAndLocksAndEscapeGoesBack()
    {
        Game game = new Game();
        game.Save("FreeModeMediumScore", "i42");
        game.Save("Level1Score", "i9");

        // The saved Level1 score unlocks Level2, whose own best is still 0, while Level3 and
        // Challenge2 stay locked. Escape from each selection returns to the main menu.
        string[] screens = game.Screens("click FreeMode\nshow\nkey escape\nshow\nclick Levels\nshow\nkey escape\nshow\nclick Challenges\nshow\nkey escape\nshow\n");

        Assert.Contains("\nFreeModeSelectionPanel\n", screens[0]);
        Assert.Contains("Medium (button)\n    BestScore \"42\"", screens[0]);
        Assert.Contains("\nLevelSelectionPanel\n", screens[2]);
        Assert.Contains("Level2 (button)\n    BestScore \"0\"", screens[2]);
        Assert.Contains("Level3 (button, locked)", screens[2]);
        Assert.Contains("\nChallengeSelectionPanel\n", screens[4]);
        Assert.Contains("Challenge1 (button)", screens[4]);
        Assert.Contains("Challenge2 (button, locked)", screens[4]);
        foreach (int back in new[] { 1, 3, 5 })
        {
            Assert.Contains("\nMainPanel\n", screens[back]);
            Assert.DoesNotContain("SelectionPanel", screens[back]);
        }
    }

    [Theory]
    [InlineData("click Quit\n")]
    [InlineData("key escape\n")]
    public void QuitEndsThePlayer(string quit)
    {
        // Both quit paths must end the process before the following show, so no screen is printed.
        string output = new Game().Play(quit + "show\n");

        Assert.EndsWith("The game has quit.\n", output);
        Assert.DoesNotContain("== screen:", output);
    }

    [Fact]
    public void ModeScenesHaveDriftingCloudsATurningSunAndNoCameraOfTheirOwn()
    {
        // Across the five-second wait, the expected values fit 0.4 units a second for Cloud1, from
        // x -2.00 to 0.00, and 30 degrees a second for the sun's 150.
        string[] screens = new Game().Screens("click FreeMode\nclick Hard\nshow\nwait 5\nshow\n");

        Assert.Contains("Cloud1 at (-2.00, 4.00)", screens[0]);
        Assert.Contains("Cloud1 at (0.00, 4.00)", screens[1]);
        Assert.Contains("Cloud2 at (-14.49, 5.50)", screens[1]);
        Assert.Contains("Sun at (2.50, 5.00), turned 150 degrees", screens[1]);
        Assert.DoesNotContain("LevelCamera", screens[0] + screens[1]);
    }
}
