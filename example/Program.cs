// The host's part for one scene: builds the parents gate in code with the game's real components, runs the
// engine stand-in's frames, taps through the EasyTouch stand-in and prints what the scene does.
using System;
using System.Reflection;
using UnityEngine;

static class Program
{
    /// <summary>
    /// Writes a private instance field by name, as the Inspector would; a wrong name leaves
    /// GetField null and the call throws.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    static GameObject Button(string name, GameObject parent)
    {
        var button = new GameObject(name);
        button.transform.parent = parent.transform;
        button.AddComponent<Animation>();
        return button;
    }

    static void Main()
    {
        EngineHost.Loading = true;
        var gate = new GameObject("MathUnlocker");
        var content = new GameObject("Content");
        content.transform.parent = gate.transform;
        var puzzle = new GameObject("PuzzleText").AddComponent<tk2dTextMesh>();
        puzzle.transform.parent = content.transform;
        var answer = new GameObject("Answer").AddComponent<TextInput>();
        answer.transform.parent = content.transform;
        var digits = new GameObject[10];
        for (int i = 0; i < digits.Length; i++)
        {
            digits[i] = Button("Digit" + i, content);
        }
        var ok = Button("OK", content);
        var unlocker = gate.AddComponent<MathUnlocker>();
        Set(unlocker, "_puzzleText", puzzle);
        Set(unlocker, "_answer", answer);
        Set(unlocker, "_content", content);
        Set(unlocker, "_calcButtons", digits);
        Set(unlocker, "_okButton", ok);
        Set(unlocker, "_closeButton", Button("Close", content));
        // The content starts inactive, and the parents button tap below leads to the puzzle.
        content.SetActive(false);
        var parents = new GameObject("ParentsButton");
        parents.AddComponent<ParentsButtonController>();
        EngineHost.Loaded();
        EngineHost.Step();

        EasyTouch.Tap(parents, parents.transform.position);
        EngineHost.Step();
        while (true)
        {
            Console.WriteLine("Puzzle: " + puzzle.text.Trim() + "   (type the missing digit)");
            string line = Console.ReadLine();
            // Null means the input has ended, which ends the run.
            if (line == null)
            {
                return;
            }
            line = line.Trim();
            if (line.Length == 1 && char.IsDigit(line[0]))
            {
                // Taps the digit's own button, e.g. '7' - '0' is index 7.
                EasyTouch.Tap(digits[line[0] - '0']);
            }
            else
            {
                answer.Text = line;
            }
            EasyTouch.Tap(ok);
            // Half a second of frames covers SceneManager's 0.3 s fade, so a right answer has
            // loaded its level by the check below.
            EngineHost.Run(0.5f);
            if (EngineHost.LoadedLevels.Count > 0)
            {
                Console.WriteLine("Loaded scene: " + Application.loadedLevelName);
                return;
            }
            Console.WriteLine("Wrong answer: the gate shows a new puzzle.");
        }
    }
}
