namespace StoneTower.Tests;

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
}
