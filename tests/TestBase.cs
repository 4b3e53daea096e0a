/*
 * Gives each test a clean app: a temporary data folder, an in-process game server and a simulated
 * host, with the login scene loaded. Restart resets engine and static state and loads Login again
 * on the same folder, which is how tests act out a second run. The helpers turn text commands,
 * simulated frames and scene lookups into one-line steps. Dispose stops the server and deletes the
 * folder. Parallel runs are off because the engine and app state are static.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using StickmenServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Vuforia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh engine, data folder and server; the login scene loaded.</summary>
public abstract class TestBase : IDisposable
{
    /// <summary>
    /// These fields are created again for every test, because xUnit builds a new instance for each
    /// test.
    /// </summary>
    protected readonly string data = Directory.CreateTempSubdirectory("stickmen").FullName;
    protected readonly GameServer server = GameServer.StartInProcess();
    protected readonly Host host = new Host { realTime = false };

    protected TestBase()
    {
        // The app's server URL has to point at this test's server before the login scene loads.
        GlobalSettings.SERVER_URL = server.BaseUrl;
        Restart();
    }

    /// <summary>Starts the app again on the same data folder, as a second run.</summary>
    protected void Restart()
    {
        EngineHost.Reset();
        // These statics outlive a scene load, so each run puts them back to their starting values;
        // if a field is renamed, Static returns null and this line throws.
        Static(typeof(StickmenLoginController), "m_LastChoosenSchool").SetValue(null, string.Empty);
        Static(typeof(GlobalVideoPlayerHelper), "m_HasSavedOrientation").SetValue(null, false);
        GlobalVideoPlayerHelper.IsInUnityVideoPlaying = false;
        ((IList)Static(typeof(BarrageBehaviour), "s_Barrages").GetValue(null)).Clear();
        Application.persistentDataPath = data;
        Scenes.Register();
        SceneManager.LoadScene("Login");
        // A tenth of a second of frames lets the login scene start before the test acts.
        host.RunFrames(0.1f);
    }

    static FieldInfo Static(Type type, string name)
    {
        return type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic);
    }

    public void Dispose()
    {
        EngineHost.Reset();
        server.Dispose();
        Directory.Delete(data, true);
    }

    /// <summary>Runs frames until the condition holds, for up to that many seconds of real time.</summary>
    protected bool Until(Func<bool> condition, float seconds = 10)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        // The timeout counts real time, not frame time, and the short sleep gives server and
        // download threads time to work between frames.
        while (clock.Elapsed.TotalSeconds < seconds && !condition())
        {
            EngineHost.Frame(Host.FRAME_TIME);
            Thread.Sleep(1);
        }
        // The final check counts a condition that turned true on the last frame.
        return condition();
    }

    protected void Run(float seconds) { host.RunFrames(seconds); }

    protected void Do(params string[] commands)
    {
        foreach (var command in commands)
            Assert.Equal(string.Empty, host.Execute(command));
    }

    protected void Login(string user, string password = "123456")
    {
        Do("type UserName " + user, "type Password " + password, "toggle UserPermission on", "click LoginButton");
        Assert.True(Until(() => EngineHost.activeScene == "StudentMain"));
    }

    /// <summary>Logs in, sees the landscape card and waits until its video plays.</summary>
    protected NetworkVideoPlaybackBehaviour PlayLandscape()
    {
        Login("student");
        Run(0.2f);
        Track("card_landscape");
        var video = Video("card_landscape");
        Assert.True(Until(() => video.currentState == VideoPlayerHelper.MediaState.PLAYING));
        return video;
    }

    /// <summary>Sees the target, then lets its downloads finish before the next frame, so their
    /// callbacks run in the order they were asked for.</summary>
    protected void Track(string target)
    {
        Do("track " + target);
        Thread.Sleep(200);
    }

    protected static string L(Locs key) { return Localization.Instance.L(key); }

    protected static T Get<T>(string name) where T : Component { return Host.Find(name).GetComponent<T>(); }

    protected static bool Active(string name) { return Host.Find(name).activeInHierarchy; }

    protected static TrackableBehaviour Target(string name)
    {
        // First throws when no target has the name.
        return UnityEngine.Object.FindObjectsOfType<TrackableBehaviour>().First(t => t.TrackableName == name);
    }

    protected static NetworkVideoPlaybackBehaviour Video(string target)
    {
        // Inactive children are included, since a lost target's video is inactive.
        return Target(target).GetComponentInChildren<NetworkVideoPlaybackBehaviour>(true);
    }

    protected static float Position(NetworkVideoPlaybackBehaviour video) { return video.videoPlayer.GetCurrentPosition(); }

    /// <summary>
    /// The default tolerance of 1e-4 suits exact sizes; callers pass wider ones for playback
    /// positions.
    /// </summary>
    protected static void Near(float expected, float actual, float tolerance = 1e-4f)
    {
        Assert.InRange(actual, expected - tolerance, expected + tolerance);
    }
}
