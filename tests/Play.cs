using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh engine for each test: no objects, no preferences, the scenes registered.</summary>
public abstract class Play : IDisposable
{
    protected Play()
    {
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        Scenes.Register();
        Player.Reset();
    }

    public void Dispose() => Engine.Reset();
}
