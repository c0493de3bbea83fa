// Stand-in support for the outside-library stand-ins in stubs/: one hidden object whose Update ticks LeanTween and runs their callbacks on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

internal sealed class StubLoop : MonoBehaviour
{
    static StubLoop current;
    static List<Action> queued = new List<Action>();

    // Runs the action on the next frame, like an SDK answering from outside.
    public static void Later(Action action)
    {
        Ensure();
        queued.Add(action);
    }

    // Re-creates the hidden object when it was destroyed (the engine was reset): work queued for the old world is dropped.
    public static void Ensure()
    {
        if (current != null) return;
        if (current is not null)
        {
            queued.Clear();
            LeanTween.Clear();
        }
        var go = new GameObject("(stand-in loop)");
        DontDestroyOnLoad(go);
        current = go.AddComponent<StubLoop>();
    }

    void Update()
    {
        var now = queued;
        queued = new List<Action>();
        foreach (var action in now)
            Run(action);
        LeanTween.Update();
    }

    internal static void Run(Action action)
    {
        try { action(); }
        catch (Exception e) { Debug.LogError(e); }
    }
}
