/*
 * Test helpers that hold inputs over a span of scene time, then pick out HUD lines and active view
 * children for checks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

// Drives the start's scene through the stand-in's controls and reads the HUD as the example's report does.
internal static class Drive
{
    public static void Hold(InnScene scene, float seconds, params string[] buttons)
    {
        foreach (string button in buttons)
        {
            InputDriver.Set(button, 1f);
        }
        // ReleaseAll zeroes every held control afterwards, so no button stays pressed into the
        // next call.
        scene.Step(seconds);
        InputDriver.ReleaseAll();
    }

    public static List<string> Hud(InnScene scene, string containing)
    {
        return scene.HudLines().Where(line => line.Contains(containing)).ToList();
    }

    public static List<T> Shown<T>(InnScene scene, string name, string child) where T : Component
    {
        // Only direct, self-active children of View count, and each match must have the named
        // child.
        return scene.View.transform.Cast<Transform>().Where(t => t.name == name && t.gameObject.activeSelf)
            .Select(t => t.Find(child).GetComponent<T>()).ToList();
    }
}
