/*
 * Sets up the engine, then loops until "quit" or end of input. Each line is split into a command
 * and an argument and passed to Run, which makes one Engine call; Engine itself advances the
 * frames. An accepted command, or one that threw, is followed by Screen's report, which reads the
 * engine's visible state and, once a GameManager exists, the game's values through the references
 * Scenes keeps. A refused command prints the usage line instead.
 */
using System;
using System.Globalization;
using System.Linq;
using Managers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's host part: loads the main menu, then runs typed commands, one a line, and prints the
/// screen after each.
/// </summary>
public static class Program
{
    private const string Commands = "click NAME | key KEY | wait SECONDS | slide NAME VALUE | scene NAME | quit";

    public static void Main()
    {
        // The builders must be registered before the first load, since loading resolves the scene
        // name against them.
        Scenes.Register();
        Engine.LoadScene(Scenes.MainMenu);
        Console.WriteLine(Commands);
        Console.WriteLine(Screen());
        string line;
        // ReadLine gives null at end of input, which ends the loop just as "quit" does; trimming
        // first means " quit " also stops it.
        while ((line = Console.ReadLine()?.Trim()) != null && line != "quit")
        {
            if (line.Length == 0)
                continue;
            // Splits at the first space only, so "slide MasterVolume 0.5" gives "slide" and
            // "MasterVolume 0.5", which Run splits again.
            var words = line.Split(' ', 2);
            string error = null;
            try
            {
                if (!Run(words[0], words.Length > 1 ? words[1].Trim() : ""))
                {
                    Console.WriteLine($"can't do \"{line}\" now ({Commands})");
                    // Every refusal in Run happens before a frame runs, so the screen is unchanged
                    // and is not reprinted.
                    continue;
                }
            }
            catch (Exception exception)
            {
                // The error is kept until after the screen, so the state the failing call left
                // behind is shown first.
                error = exception.GetType().Name + ": " + exception.Message;
            }
            Console.WriteLine(Screen());
            if (error != null)
                Console.WriteLine("error: " + error);
        }
    }

    /// <summary>
    /// False for an unknown command, or a button or slider that can't be used now.
    /// </summary>
    private static bool Run(string command, string argument)
    {
        switch (command)
        {
            case "click":
                return Engine.Click(argument);
            case "key":
                // Letter case is ignored, and a number also parses as a KeyCode.
                if (!Enum.TryParse(argument, true, out KeyCode key))
                    return false;
                Engine.PressKey(key);
                return true;
            case "wait":
                // Invariant culture makes "0.5" a half in any locale; Engine.Step rounds to whole
                // 1/60 s frames, so 0.5 runs 30 frames and anything under half a frame runs none.
                if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                    return false;
                Engine.Step(seconds);
                return true;
            case "slide":
                // The value follows the last space, so "Master Volume 0.8" would give the name
                // "Master Volume" and 0.8; with no space LastIndexOf gives -1 and the command is
                // refused.
                int space = argument.LastIndexOf(' ');
                return space > 0 && float.TryParse(argument.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out float value)
                    && Engine.Slide(argument.Substring(0, space), value);
            case "scene":
                if (argument.Length == 0)
                    return false;
                Engine.LoadScene(argument);
                return true;
            default:
                return false;
        }
    }

    private static string Screen()
    {
        // Lists by name the canvases and menu screens that Scenes recorded and that are shown now;
        // null entries are skipped.
        var shown = Scenes.Reported.Where(g => g != null && Engine.IsShown(g)).Select(g => g.name);
        // Every control the pointer could use now, a slider with its value, e.g.
        // "MasterVolume=0.5".
        var buttons = UnityEngine.Object.FindObjectsOfType<Selectable>().Where(Engine.CanUse)
            .Select(s => s is Slider slider ? $"{s.name}={slider.value:0.##}" : s.name);
        string screen = $"== {Engine.SceneName} | paused {(Time.timeScale == 0 ? "yes" : "no")}, cursor {(Cursor.visible ? "free" : "locked")}, volume {AudioListener.volume:0.##}\n" +
                        $"   shown: {string.Join(" ", shown)}\n   can use: {string.Join(" ", buttons)}";
        var game = GameManager.instance;
        // Without a GameManager instance only the two header lines are printed.
        if (game == null)
            return screen;
        var player = PlayerStateManager.instance;
        // The first of the animator's IsHappy, IsNormal and IsSad bools that is set, checked in
        // that order; "-" when none is.
        string mood = new[] { "Happy", "Normal", "Sad" }.FirstOrDefault(m => player.animator.GetBool(Animator.StringToHash("Is" + m))) ?? "-";
        // Invariant culture keeps decimal points in the position, fade and speed; the face is -1
        // when no face is active.
        return screen + string.Format(CultureInfo.InvariantCulture,
            "\n   day {0} | money {1} {2} | energy {3} {4} | happiness {5} face {6}\n" +
            "   camera {7} | fade {8:0.00} | saturation {9:0.#} | busy {10}\n" +
            "   player {11} at {12} facing {13:0} | mood {14} | speed {15:0.#}\n" +
            "   bubble \"{16}\" {17}, image {18}",
            game.dayCounter, game.moneyAmount, Icons(Scenes.DollarSigns, '$'), game.energyAmount, Icons(Scenes.Lightnings, '#'),
            game.happinessAmount, Array.FindIndex(Scenes.Faces, f => f.activeSelf), game.currentCameraID, Scenes.FadeImage.color.a,
            Scenes.ColorGrading.saturation.value, game.isPlayerBusy ? "yes" : "no", player.playerState, player.transform.position,
            player.transform.eulerAngles.y, mood, player.agent.speed, Scenes.BubbleText.text, Scenes.BubbleText.GetRenderedValues(),
            Scenes.BubbleImage.rectTransform.sizeDelta);
    }

    /// <summary>
    /// A HUD row: the icon where it is at least half its full size, a dot where it is hidden.
    /// </summary>
    public static string Icons(GameObject[] row, char icon) =>
        string.Concat(row.Select(i => i.transform.localScale.x >= 0.5f ? icon : '.'));
}
