// The host's part: builds the inn scene, holds the controls each input line names for its seconds, and prints what the player and the HUD show.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.InputSystem;

// The scene is built once, and every input line advances this same scene in turn.
InnScene scene = InnScene.Build();
bool stepped = false;
string line;
while ((line = Console.ReadLine()) != null)
{
    // Text after # is dropped, and a line reads as seconds, then path=x or path=x,y. So "1.5 a=1
    // b=0.3,-1" holds a at (1, 0) and b at (0.3, -1) for 90 frames.
    string[] words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
    {
        continue;
    }
    var held = new List<(string Path, Vector2 Value)>();
    try
    {
        float seconds = float.Parse(words[0], CultureInfo.InvariantCulture);
        for (int i = 1; i < words.Length; i++)
        {
            string[] control = words[i].Split('=');
            string[] axes = control[1].Split(',');
            held.Add((control[0], new Vector2(float.Parse(axes[0], CultureInfo.InvariantCulture), axes.Length > 1 ? float.Parse(axes[1], CultureInfo.InvariantCulture) : 0f)));
        }
        // A bad number, or a word without =, throws while parsing, before any control is set.
        foreach ((string path, Vector2 value) in held)
        {
            InputDriver.Set(path, value);
        }
        scene.Step(seconds);
    }
    catch (Exception error) when (error is FormatException || error is IndexOutOfRangeException || error is ArgumentException)
    {
        Console.Error.WriteLine($"skipped \"{line}\": {error.Message}");
        InputDriver.ReleaseAll();
        continue;
    }
    InputDriver.ReleaseAll();
    Console.WriteLine(scene.Report());
    stepped = true;
}
// If no line was stepped, the scene still runs one second and prints one report.
if (!stepped)
{
    scene.Step(1f);
    Console.WriteLine(scene.Report());
}
