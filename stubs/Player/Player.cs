// The player: does the engine's part when it plays the game. It builds the first scene, runs
// frames of a fixed step and reads typed commands, one a line, until end of input or quit:
// click NAME, press X Y, move X Y, release, key escape, wait SECONDS, show, quit.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Player
{
    public static void Main()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
        Engine.Build("Main", Scenes.Main);
        // Frames run only when a command asks for one, where Unity's player runs them without
        // pause, so game time stands still between commands.
        Engine.Frame();
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            try
            {
                Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
            {
                Console.WriteLine("Usage: click NAME | press X Y | move X Y | release | key escape | wait SECONDS | show | quit");
            }
        }
        if (Engine.quit)
        {
            Console.WriteLine("The game has quit.");
        }
    }

    /// <summary>
    /// Each input command runs one frame, so a press or release is seen in that frame.
    /// </summary>
    private static void Run(string[] words)
    {
        if (words.Length == 0)
        {
            return;
        }
        switch (words[0])
        {
            case "click":
                Click(words[1]);
                break;
            case "press":
                Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
                Input.pressed = true;
                break;
            case "move":
                Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
                break;
            case "release":
                Input.released = true;
                break;
            case "key":
                Input.escape = words[1] == "escape";
                break;
            case "wait":
                // The frame count is SECONDS over Engine.Step, rounded. If Step were 0.02, then
                // "wait 1" would run 50 frames, and "wait 0.005" would round to 0 and run none.
                for (int i = (int)Math.Round(float.Parse(words[1]) / Engine.Step); i > 0 && !Engine.quit; i--)
                {
                    Engine.Frame();
                }
                return;
            case "show":
                Show();
                return;
            case "quit":
                Engine.quit = true;
                return;
            default:
                Console.WriteLine("Unknown command: " + words[0]);
                return;
        }
        Engine.Frame();
    }

    /// <summary>
    /// Clicks the first button of that name that is active in the hierarchy and interactable.
    /// </summary>
    private static void Click(string name)
    {
        // No pointer position or raycast is used, unlike a click in Unity. The button is found by
        // name anywhere in the hierarchy, so one covered by another panel can still be clicked.
        Button[] buttons = Engine.AllObjects().Where(go => go.name == name && go.activeInHierarchy).Select(go => go.GetComponent<Button>()).Where(b => b != null).ToArray();
        Button button = buttons.FirstOrDefault(b => b.interactable);
        if (button == null)
        {
            Console.WriteLine(buttons.Length == 0 ? "No button " + name + " on the screen." : name + " is locked.");
            return;
        }
        EventSystem.current.currentSelectedGameObject = button.gameObject;
        try
        {
            button.onClick();
        }
        catch (Exception e)
        {
            Engine.LogException(e);
        }
    }

    private static void Show()
    {
        GameObject root = GameController.instance.gameObject;
        AudioSource music = root.GetComponent<AudioSource>();
        Console.WriteLine("== screen: scene " + Engine.sceneName + ", " + Engine.time.ToString("0.00") + " s" + (Time.timeScale == 0 ? ", paused" : ""));
        Console.WriteLine("music: " + (music.clip == null ? "none" : music.clip.name + " at volume " + music.volume) + (music.mute ? ", muted" : ""));
        Console.WriteLine("camera at y " + Camera.main.transform.position.y.ToString("0.00") + ", overview camera " + (GameController.instance.OverviewCameraTransform.gameObject.activeSelf ? "on" : "off"));
        foreach (Transform panel in root.transform.Find("Canvas"))
        {
            Print(panel.gameObject, "");
        }
        Console.WriteLine("world:");
        foreach (GameObject go in Engine.roots.Where(r => !r.keep).SelectMany(Engine.Tree).Where(go => go.activeInHierarchy).ToList())
        {
            Vector3 at = go.transform.position;
            AudioSource sound = go.GetComponent<AudioSource>();
            Console.WriteLine("  " + go.name + (go.tag == "Untagged" ? "" : " (" + go.tag + ")") + " at (" + at.x.ToString("0.00") + ", " + at.y.ToString("0.00") + ")"
                + (go.transform.angle == 0 ? "" : ", turned " + go.transform.angle.ToString("0") + " degrees")
                + (sound == null || sound.plays == 0 ? "" : ", sound played " + sound.plays + " time(s)"));
        }
    }

    private static void Print(GameObject go, string indent)
    {
        if (!go.activeInHierarchy)
        {
            return;
        }
        string line = indent + go.name;
        foreach (Component part in go.components)
        {
            if (part is Text text)
            {
                line += " \"" + text.text.Replace("\n", " / ") + "\"";
            }
            else if (part is Image image && image.sprite != null)
            {
                line += " [" + image.sprite.name + (image.fillAmount < 1 ? ", fill " + image.fillAmount.ToString("0.00") : "") + "]";
            }
            else if (part is RawImage picture)
            {
                line += " [picture " + (picture.texture == null ? "none" : picture.texture.name) + "]";
            }
            else if (part is Button button)
            {
                line += button.interactable ? " (button)" : " (button, locked)";
            }
            else if (part is Outline outline && outline.enabled)
            {
                line += " (outlined)";
            }
        }
        Console.WriteLine(line);
        foreach (Transform child in go.transform)
        {
            Print(child.gameObject, indent + "  ");
        }
    }
}
