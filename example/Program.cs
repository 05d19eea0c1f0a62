/*
 * Runs the menu scene as a console program. Main builds the scene, and a background thread queues
 * each line read from standard input. The main thread runs one queued command when there is one;
 * otherwise it advances the engine one frame and sleeps. So commands are handled between frames
 * and never during one. Call, Show and Print give the commands their effect, through reflection
 * and the engine's list of objects.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

/// <summary>
/// The host: builds the menu scene, runs the frame loop in real time and reads commands from
/// standard input (call, wait, show, press) until end of input or Application.Quit.
/// Options: --remote-config URL, --cross-promotion URL.
/// </summary>
public static class Program
{
    /// <summary>
    /// Each frame advances game time by 0.02 s and sleeps 20 ms, so game time roughly follows wall
    /// time at 50 frames a second.
    /// </summary>
    const float FrameTime = 0.02f;

    public static void Main(string[] args)
    {
        string remoteConfig = Option(args, "--remote-config");
        string crossPromotion = Option(args, "--cross-promotion");
        // The data folder is found beside the built program, not relative to where it was
        // launched.
        string data = Path.Combine(AppContext.BaseDirectory, "data");
        // The shipped ad file names its image relative to the data folder.
        Directory.SetCurrentDirectory(data);
        MenuScene.Build(data, remoteConfig, crossPromotion);
        Console.WriteLine("Saved data: " + Engine.DataPath);

        // Input is queued from another thread, so frames keep running while no line arrives.
        BlockingCollection<string> commands = new BlockingCollection<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                commands.Add(line);
            }
            // IsCompleted becomes true only once every queued line has also been taken, so
            // commands before the end of input still run.
            commands.CompleteAdding();
        });
        // A background thread does not keep the process alive when Main returns while ReadLine is
        // still blocked.
        reader.IsBackground = true;
        reader.Start();

        while (!Engine.QuitRequested && !commands.IsCompleted)
        {
            string command;
            // TryTake without a timeout returns at once, so an empty queue falls through to a
            // frame instead of blocking.
            if (commands.TryTake(out command))
            {
                Run(command.Trim());
            }
            else
            {
                Frame();
            }
        }
    }

    static string Option(string[] args, string name)
    {
        int i = Array.IndexOf(args, name);
        // Gives the word after the option, or null if the option is absent or is the last
        // argument; e.g. "--remote-config x" gives x.
        return i >= 0 && i + 1 < args.Length ? args[i + 1] : null;
    }

    static void Frame()
    {
        Engine.Step(FrameTime);
        Thread.Sleep((int)(FrameTime * 1000));
    }

    static void Run(string command)
    {
        // Blank lines and lines starting with # are skipped without echo.
        if (command.Length == 0 || command.StartsWith("#"))
        {
            return;
        }
        Console.WriteLine("> " + command);
        string[] words = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words[0])
            {
                case "call":
                    if (words.Length < 3) throw new ArgumentException("usage: call <object|Type> <method> [args...]");
                    Call(words[1], words[2], words.Skip(3).ToArray());
                    break;
                case "wait":
                    if (words.Length < 2) throw new ArgumentException("usage: wait <seconds>");
                    float seconds = float.Parse(words[1], CultureInfo.InvariantCulture);
                    // Runs frames until the added time reaches the seconds; e.g. "wait 0.05" runs
                    // frames at t = 0, 0.02 and 0.04, three frames. A quit stops it early.
                    for (float t = 0; t < seconds && !Engine.QuitRequested; t += FrameTime) Frame();
                    break;
                case "show":
                    Show();
                    break;
                case "press":
                    // press takes the whole rest of the line as the name, spaces included.
                    Engine.Press(command.Substring(command.IndexOf(' ') + 1).Trim());
                    break;
                default:
                    throw new ArgumentException("unknown command " + words[0] + " (call, wait, show, press)");
            }
        }
        catch (Exception e)
        {
            // Reflection wraps an exception thrown inside the invoked method; unwrapping it prints
            // the method's own message.
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Console.WriteLine("error: " + e.Message);
        }
    }

    /// <summary>
    /// What an NGUI button's event delegate does: calls the public method on the named object's
    /// component, or a type's static method, or a method of its static Instance.
    /// </summary>
    static void Call(string target, string method, string[] args)
    {
        // An object name is tried before a type name; if several objects share the name, the first
        // in the engine's list wins.
        GameObject go = Engine.GameObjects.FirstOrDefault(o => o.name == target);
        List<KeyValuePair<object, MethodInfo>> candidates = new List<KeyValuePair<object, MethodInfo>>();
        if (go != null)
        {
            foreach (Component c in go.GetComponentsInChildren<Component>())
                foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == method))
                    candidates.Add(new KeyValuePair<object, MethodInfo>(c, m));
        }
        else
        {
            // Types are looked up by full name in the game's assembly first, then in the engine's.
            Type type = typeof(GameLoader).Assembly.GetType(target) ?? typeof(Engine).Assembly.GetType(target);
            if (type == null) throw new ArgumentException("no object or type named " + target);
            // FlattenHierarchy finds an Instance property inherited from a singleton base; for
            // DRAVATROSingleManager, reading it creates the object if none exists.
            PropertyInfo instance = type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            object receiver = instance != null ? instance.GetValue(null) : null;
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance).Where(m => m.Name == method))
                if (m.IsStatic || receiver != null)
                    candidates.Add(new KeyValuePair<object, MethodInfo>(m.IsStatic ? null : receiver, m));
        }
        // Picks the candidate whose parameter count is closest to the number of arguments; ties
        // keep the earlier one, since OrderBy is stable. E.g. with 2 arguments, methods of 1 and 3
        // parameters both differ by 1, and the first found wins.
        KeyValuePair<object, MethodInfo> call = candidates.OrderBy(p => Math.Abs(p.Value.GetParameters().Length - args.Length)).FirstOrDefault();
        // FirstOrDefault on an empty list gives a default pair whose Value is null.
        if (call.Value == null) throw new ArgumentException("no public method " + method + " on " + target);

        ParameterInfo[] parameters = call.Value.GetParameters();
        object[] values = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
        {
            Type p = parameters[i].ParameterType;
            // Missing arguments take the parameter's default, or else null; extra arguments are
            // ignored. Parameter types other than string, int, float and bool always get null.
            if (i >= args.Length) values[i] = parameters[i].HasDefaultValue ? parameters[i].DefaultValue : null;
            else if (p == typeof(string)) values[i] = args[i];
            else if (p == typeof(int) || p == typeof(float) || p == typeof(bool)) values[i] = Convert.ChangeType(args[i], p, CultureInfo.InvariantCulture);
            else values[i] = null;
            // A null for a value-type parameter becomes that type's zero value, so Invoke never
            // gets null where a struct is expected.
            if (values[i] == null && p.IsValueType) values[i] = Activator.CreateInstance(p);
        }
        object result = call.Value.Invoke(call.Key, values);
        if (call.Value.ReturnType != typeof(void))
        {
            // A null result prints an empty line.
            Console.WriteLine(result);
        }
    }

    /// <summary>Prints each active widget with its alpha and text or texture, then the GUI drawn.</summary>
    static void Show()
    {
        // Only active root objects with at least one active widget below them are printed, so
        // objects without UI stay out of the listing.
        foreach (GameObject go in Engine.GameObjects.Where(o => o.activeInHierarchy && o.transform.parent == null))
        {
            if (go.GetComponentsInChildren<UIWidget>().Any(w => w.gameObject.activeInHierarchy)) Print(go.transform, 0);
        }
        foreach (string label in Engine.GuiLabels) Console.WriteLine("GUI label: " + label);
        foreach (string button in Engine.GuiButtons) Console.WriteLine("GUI button: " + button);
    }

    static void Print(Transform t, int depth)
    {
        UIWidget widget = t.GetComponent<UIWidget>();
        string line = new string(' ', depth * 2) + t.name;
        if (widget != null) line += string.Format(CultureInfo.InvariantCulture, " alpha {0:0.##}", widget.alpha);
        if (widget is UILabel label && label.text.Length > 0) line += ": " + label.text;
        if (widget is UITexture texture && texture.mainTexture != null) line += string.Format(": texture {0}x{1}", texture.mainTexture.width, texture.mainTexture.height);
        Console.WriteLine(line);
        for (int i = 0; i < t.childCount; i++)
        {
            // Inactive children and their whole subtrees are skipped; each level adds two spaces
            // of indent.
            if (t.GetChild(i).gameObject.activeSelf) Print(t.GetChild(i), depth + 1);
        }
    }
}
