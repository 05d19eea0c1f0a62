using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a new world: the engine is reset, every static field of the game and the
/// stand-ins is set back to its first value (collections emptied), and the saved data lives in a
/// fresh folder.
/// </summary>
public abstract class WorldTest
{
    static List<KeyValuePair<FieldInfo, object>> sStatics;

    protected WorldTest()
    {
        Restart();
        string path = Path.Combine(Path.GetTempPath(), "dravatro-tests-" + Environment.ProcessId);
        if (Directory.Exists(path)) Directory.Delete(path, true);
        Engine.DataPath = path;
    }

    /// <summary>As a new start of the program: a new world, with the saved data kept.</summary>
    protected static void Restart()
    {
        if (sStatics == null) sStatics = Snapshot();
        string dataPath = Engine.DataPath;
        Engine.Reset();
        foreach (KeyValuePair<FieldInfo, object> p in sStatics)
        {
            if (p.Value is IDictionary d) d.Clear();
            else if (p.Value is IList l && !l.IsFixedSize) l.Clear();
            else if (p.Value is ISet<string> s) s.Clear();
            if (!p.Key.IsInitOnly) p.Key.SetValue(null, p.Value);
        }
        Engine.DataPath = dataPath;
    }

    static List<KeyValuePair<FieldInfo, object>> Snapshot()
    {
        HashSet<Type> types = new HashSet<Type>();
        foreach (Type t in typeof(PlayerData).Assembly.GetTypes().Concat(typeof(Engine).Assembly.GetTypes()))
            for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                if (!b.ContainsGenericParameters) types.Add(b);
        return types.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral)
            .Select(f => new KeyValuePair<FieldInfo, object>(f, f.GetValue(null))).ToList();
    }

    /// <summary>Creates an object inactive, with a component whose fields the setup fills, then activates it.</summary>
    protected static T Make<T>(string name, Action<T> setup = null, Transform parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.parent = parent;
        T component = go.AddComponent<T>();
        if (setup != null) setup(component);
        go.SetActive(true);
        return component;
    }
}
