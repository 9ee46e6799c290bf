using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The player's hands: taps, holds and releases on UI objects by name, the joystick's axes, drags across the
/// screen and time passing. Program reads these as commands; the tests call them directly.
/// </summary>
public static class Player
{
    static readonly Dictionary<string, int> held = new Dictionary<string, int>();
    static bool onJoystick;

    /// <summary>The active UI object of that name (one under the EventSystem's canvas or any active object).</summary>
    public static GameObject Find(string name) => GameObject.Find(name);

    public static bool Tap(string name)
    {
        var go = Find(name);
        if (go == null || EventSystem.current == null) return false;
        EventSystem.current.Tap(go, FreeFinger());
        Engine.Step(Engine.FrameTime);
        return true;
    }

    public static bool Hold(string name)
    {
        var go = Find(name);
        if (go == null || EventSystem.current == null) return false;
        int finger = FreeFinger();
        held[name] = finger;
        EventSystem.current.Press(go, finger);
        return true;
    }

    public static bool Release(string name)
    {
        if (!held.TryGetValue(name, out int finger) || EventSystem.current == null) return false;
        held.Remove(name);
        EventSystem.current.Release(finger);
        return true;
    }

    /// <summary>Holds an axis; the joystick's axes put the first finger on the joystick while either is off zero.</summary>
    public static void Axis(string name, float value)
    {
        Input.SetAxis(name, value);
        if (name != "Horizontal" && name != "Vertical") return;
        bool on = Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0;
        if (on == onJoystick) return;
        onJoystick = on;
        var stick = Find("Joystick");
        if (on)
        {
            Input.TouchDown(0, new Vector2(200, 200));
            if (stick != null) EventSystem.current?.Press(stick, 0);
        }
        else
        {
            Input.TouchUp(0);
            EventSystem.current?.Release(0, false);
        }
    }

    /// <summary>One finger dragged across the screen outside the UI, over a few frames.</summary>
    public static void Drag(float dx, float dy)
    {
        int finger = onJoystick ? 1 : 0;
        var start = new Vector2(Screen.width * 0.6f, Screen.height * 0.5f);
        const int steps = 5;
        Input.TouchDown(finger, start);
        Engine.Step(Engine.FrameTime);
        for (int i = 1; i <= steps; i++)
        {
            Input.TouchDown(finger, start + new Vector2(dx, dy) * (i / (float)steps));
            Engine.Step(Engine.FrameTime);
        }
        Input.TouchUp(finger);
        Engine.Step(Engine.FrameTime);
    }

    public static void Wait(float seconds) => Engine.Run(seconds);

    /// <summary>The name and text of every active Text and TextMeshProUGUI.</summary>
    public static IEnumerable<string> Show() =>
        Engine.AllObjects.Where(g => g.activeInHierarchy).SelectMany(g =>
            g.GetComponents<Text>().Where(t => t.enabled).Select(t => $"{g.name}: {t.text}")
             .Concat(g.GetComponents<TMPro.TextMeshProUGUI>().Where(t => t.enabled).Select(t => $"{g.name}: {t.text}")));

    /// <summary>Lifts every finger and forgets the held axes: a fresh pair of hands.</summary>
    public static void Reset() { held.Clear(); onJoystick = false; }

    static int FreeFinger()
    {
        int f = onJoystick ? 1 : 0;
        while (held.ContainsValue(f)) f++;
        return f;
    }

    /// <summary>Carries out one command line; false with a message when it is not understood.</summary>
    public static string Command(string line)
    {
        var p = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (p.Length == 0) return null;
        string arg = p.Length > 1 ? string.Join(" ", p.Skip(1)) : null;
        float F(int i) => float.Parse(p[i], CultureInfo.InvariantCulture);
        try
        {
            switch (p[0])
            {
                case "tap": return Tap(arg) ? null : $"no active UI object named '{arg}'";
                case "hold": return Hold(arg) ? null : $"no active UI object named '{arg}'";
                case "release": return Release(arg) ? null : $"'{arg}' is not held";
                case "axis":   // the name may have two words ("Mouse ScrollWheel"); the value is the last word
                    float value = F(Math.Max(2, p.Length - 1));
                    Axis(string.Join(" ", p, 1, p.Length - 2), value);
                    return null;
                case "drag": Drag(F(1), F(2)); return null;
                case "wait": Wait(F(1)); return null;
                case "show": foreach (var s in Show()) Console.WriteLine(s); return null;
                default: return $"unknown command '{p[0]}'";
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
        {
            return $"bad arguments: '{line.Trim()}'";
        }
    }
}
