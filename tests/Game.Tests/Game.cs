using System.Diagnostics;

namespace Game.Tests;

/// <summary>
/// Runs the player as a user starts it, with its own data folder, feeding it typed commands.
/// </summary>
internal sealed class Game
{
    public readonly string Data = Directory.CreateTempSubdirectory("game-").FullName;

    /// <summary>
    /// The frame step in seconds that the player runs; its own default when null.
    /// </summary>
    public string Step;

    /// <summary>
    /// Drops a stone from near the top of the screen and waits for it to land.
    /// </summary>
    public static string Drop(int x = 360)
    {
        return $"press {x} 1000\nrelease\nwait 2\n";
    }

    public static string Repeat(string commands, int times)
    {
        return string.Concat(Enumerable.Repeat(commands, times));
    }

    public string Play(string commands, string account = null)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Game.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        };
        start.Environment["GAME_DATA"] = Data;
        start.Environment["GAME_SEED"] = "7";
        if (Step != null)
        {
            start.Environment["GAME_STEP"] = Step;
        }
        if (account != null)
        {
            start.Environment["GAME_FACEBOOK"] = account;
        }
        using Process player = Process.Start(start);
        player.StandardInput.Write(commands);
        player.StandardInput.Close();
        string output = player.StandardOutput.ReadToEnd();
        player.WaitForExit();
        return output;
    }

    /// <summary>
    /// The screens that the commands' "show" printed, in order.
    /// </summary>
    public string[] Screens(string commands, string account = null)
    {
        return Play(commands, account).Split("== screen:").Skip(1).ToArray();
    }

    /// <summary>
    /// Saves a preference as a run of the game would have, before the player starts.
    /// </summary>
    public void Save(string key, string value)
    {
        File.AppendAllText(Path.Combine(Data, "prefs.txt"), key + "\t" + value + "\n");
    }
}
