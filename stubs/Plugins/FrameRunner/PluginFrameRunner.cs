// Helper for the plug-in stand-ins (no vendor counterpart): one hidden object, kept with
// DontDestroyOnLoad, whose Update ticks the stand-ins that live on the engine's frames (DOTween
// tweens, BestHTTP finished callbacks). It is created on first use and again whenever it is gone
// (for example after the engine stand-in has destroyed everything between tests).
using System;
using System.Collections.Generic;
using UnityEngine;

internal class PluginFrameRunner : MonoBehaviour
{
    static PluginFrameRunner instance;
    static readonly List<Action> ticks = new List<Action>();

    // Adds a tick (once) and makes sure the runner object exists. Called on the main thread.
    internal static void Register(Action tick)
    {
        if (!ticks.Contains(tick)) ticks.Add(tick);
        if (instance == null)
        {
            var go = new GameObject("[PluginFrameRunner]");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<PluginFrameRunner>();
        }
    }

    void Update()
    {
        foreach (Action tick in ticks.ToArray()) tick();
    }
}
