using UnityEngine;

/// <summary>
/// Hand-off to the native app that hosts the Unity scenes: the finished scene is recorded for it to
/// read.
/// </summary>
public class NativeInteractive
{
    public enum InnerSceneType
    {
        AR_SCAN,
    }

    static InnerSceneType? m_FinishedScene = null;

    /// <summary>
    /// The last scene reported finished, null before any.
    /// </summary>
    public static InnerSceneType? finishedScene
    {
        get { return m_FinishedScene; }
    }

    public static void SetUnitySceneFinish(InnerSceneType type)
    {
        m_FinishedScene = type;
        Debug.Log("Unity scene finished: " + type);
    }
}
