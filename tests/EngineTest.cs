using System;
using System.IO;
using Octopus.Android.CMGC;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty scene, clock and prefs, with the SDK's settings at their defaults.
/// </summary>
public abstract class EngineTest
{
    protected EngineTest()
    {
        Host.Reset();
        CMGCAndroid.Instance.MusicEnabled = true;
        CMGCAndroid.Instance.PayForTests = false;
    }

    protected static string CaptureLog(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }
}
