// The start: does the Unity player's part for this game. It registers the build's scenes, loads the first one
// and runs the frame loop while typed lines feed the keyboard and pad, until Application.Quit or end of input.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        Scenes.RegisterAll();
        SceneManager.LoadScene(Scenes.First);
        // One frame lets the first scene finish loading before any typed line runs.
        EngineLoop.RunFrames(1);

        string line;
        while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Command(line.Trim());
        }
        // Runs on every exit, whether by quit or by end of input.
        PlayerPrefs.Save();
        return 0;
    }

    // One typed line: "wait N", "screen", "key W" / "key W up", "press Jump" / "release Jump",
    // "move X Y" (the move axes), "value Action X [Y]", "scheme Gamepad", "click Name" (a control's name or caption), "quit".
    public static void Command(string line)
    {
        if (line.Length == 0 || line.StartsWith("#")) return;
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (w[0])
        {
            case "wait":
                EngineLoop.RunFrames(w.Length > 1 ? int.Parse(w[1]) : 1);
                return;
            case "screen":
                foreach (string text in UIScreen.ActiveTexts()) Console.WriteLine("screen: " + text);
                return;
            case "key":
                // Only a literal third word "up" releases; anything else presses.
                bool down = w.Length < 3 || w[2] != "up";
                if (Enum.TryParse(w[1], true, out KeyCode key)) Input.SetKey(key, down);
                // The Input System path takes the name with its first letter lowered, so
                // "LeftArrow" becomes "<Keyboard>/leftArrow". The legacy key is set only when the
                // name parses as a KeyCode.
                string control = "<Keyboard>/" + char.ToLowerInvariant(w[1][0]) + w[1].Substring(1);
                if (down) InputFeed.PressControl(control); else InputFeed.ReleaseControl(control);
                // As the UI input module does, an arrow key sends the selected control its navigation move.
                int arrow = Array.IndexOf(new[] { "LeftArrow", "UpArrow", "RightArrow", "DownArrow" }, w[1]);
                // The array order Left, Up, Right, Down matches MoveDirection's values 0 to 3, so
                // the index casts straight to a direction. A release moves nothing.
                if (down && arrow >= 0) UIScreen.Move((MoveDirection)arrow);
                break;
            case "press":
                InputFeed.Press(w[1]);
                break;
            case "release":
                InputFeed.Release(w[1]);
                break;
            case "move":
                InputFeed.SetValue("MoveHorizontal", float.Parse(w[1], CultureInfo.InvariantCulture));
                InputFeed.SetValue("MoveVertical", float.Parse(w[2], CultureInfo.InvariantCulture));
                break;
            case "value":
                if (w.Length > 3) InputFeed.SetValue(w[1], new Vector2(float.Parse(w[2], CultureInfo.InvariantCulture), float.Parse(w[3], CultureInfo.InvariantCulture)));
                else InputFeed.SetValue(w[1], float.Parse(w[2], CultureInfo.InvariantCulture));
                break;
            case "scheme":
                InputFeed.SetControlScheme(w[1]);
                break;
            case "click":
                // The name is everything after "click ", so it may hold spaces.
                if (!UIScreen.Click(line.Substring(6))) Console.WriteLine("no active button " + line.Substring(6));
                break;
            case "quit":
                Application.Quit();
                return;
            default:
                Console.WriteLine("unknown command: " + line);
                return;
        }
        // Every input change runs one frame so the game reads it. wait, screen, quit and unknown
        // lines return before this.
        EngineLoop.RunFrames(1);
    }
}
