using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh host, with DebugU off, and reads what the console got.
/// </summary>
public abstract class HostTest : IDisposable
{
    protected const float FRAME = 1f / 60f;

    readonly TextWriter m_stdout = Console.Out;
    readonly StringWriter m_console = new StringWriter();

    protected HostTest()
    {
        Host.Reset();
        Melmera.DebugU.logLevel = Melmera.DebugU.LogLevel.NONE;
        Console.SetOut(m_console);
    }

    public void Dispose()
    {
        Console.SetOut(m_stdout);
    }

    protected string console { get { return m_console.ToString(); } }

    protected static void Frames(int count, float seconds = FRAME)
    {
        for (int i = 0; i < count; i++) Host.Frame(seconds);
    }

    /// <summary>Adds T to go with its serialized fields filled before Awake, as a scene does.</summary>
    protected static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
    {
        go.SetActive(false);
        T component = go.AddComponent<T>();
        foreach (var (field, value) in fields) Host.SetField(component, field, value);
        go.SetActive(true);
        return component;
    }
}
