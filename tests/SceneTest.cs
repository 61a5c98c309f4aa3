using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the engine's part for one test: a clean engine, its own persistentDataPath, a scene built in code
/// (Awake and OnEnable wait until Play, as while Unity loads a scene), frames, and the messages sent.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly List<string> Sent = new List<string>();
    protected readonly List<SceneMessage> SentMessages = new List<SceneMessage>();
    readonly string _dir = Path.Combine(Path.GetTempPath(), "scene-test-" + Guid.NewGuid().ToString("N"));

    protected SceneTest()
    {
        EngineHost.Reset();
        Debug.Errors.Clear();
        Application.persistentDataPath = _dir;
        EngineHost.Loading = true;
    }

    public void Dispose()
    {
        EngineHost.Reset();
        try { Directory.Delete(_dir, true); } catch (IOException) { }
    }

    /// <summary>
    /// Ends the scene's loading (Awake, OnEnable) and runs one frame (Start).
    /// </summary>
    protected static void Play()
    {
        EngineHost.Loaded();
        EngineHost.Step();
    }

    protected static void Run(float seconds)
    {
        EngineHost.Run(seconds);
    }

    protected static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>
    /// Adds a component and sets its inspector values by field name, as the engine does when it loads a scene.
    /// </summary>
    protected static T Add<T>(GameObject go, params object[] fieldsAndValues) where T : Component
    {
        var c = go.GetComponent<T>() ?? go.AddComponent<T>();
        for (int i = 0; i < fieldsAndValues.Length; i += 2)
        {
            Set(c, (string)fieldsAndValues[i], fieldsAndValues[i + 1]);
        }
        return c;
    }

    protected static void Set(object target, string field, object value)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                f.SetValue(target, value);
                return;
            }
        }
        throw new ArgumentException(target.GetType().Name + " has no field " + field);
    }

    protected static object Get(object target, string field)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                return f.GetValue(target);
            }
        }
        throw new ArgumentException(target.GetType().Name + " has no field " + field);
    }

    /// <summary>
    /// Records every message of these names, as a scene's own receivers would get them.
    /// </summary>
    protected void Listen(params string[] names)
    {
        foreach (var name in names)
        {
            string n = name;
            SceneMessenger.Instance.Subscribe(n, m => { Sent.Add(n); SentMessages.Add(m); });
        }
    }

    protected int Count(string name)
    {
        return Sent.FindAll(n => n == name).Count;
    }

    protected static void Tap(GameObject go)
    {
        EasyTouch.Tap(go, go.transform.position);
        EngineHost.Step();
    }

    protected static void Contact(GameObject target, string message, object arg)
    {
        target.SendMessage(message, arg);
    }
}
