using UnityEngine;

/// <summary>
/// Shared state of video playback: whether the Unity fullscreen player shows a video, and the
/// screen orientation to go back to after a native fullscreen movie.
/// </summary>
public static class GlobalVideoPlayerHelper
{
    static bool m_IsInUnityVideoPlaying = false;
    static bool m_HasSavedOrientation = false;
    static ScreenOrientation m_SavedOrientation = ScreenOrientation.Portrait;

    /// <summary>
    /// Set by UnityVideoPlayerManager while its panel shows a video.
    /// </summary>
    public static bool IsInUnityVideoPlaying
    {
        get { return m_IsInUnityVideoPlaying; }
        set { m_IsInUnityVideoPlaying = value; }
    }

    /// <summary>
    /// The path the native player opens for a downloaded file; files are kept under a plain path.
    /// </summary>
    public static string GetRealLocalPath(string path)
    {
        return path;
    }

    public static void RequestPlayFullScreenVideo(string path, ScreenOrientation orientation)
    {
        if (!m_HasSavedOrientation)
        {
            m_SavedOrientation = Screen.orientation;
            m_HasSavedOrientation = true;
        }
        Screen.orientation = orientation;
        Handheld.PlayFullScreenMovie(path);
    }

    /// <summary>
    /// Puts back the orientation saved by RequestPlayFullScreenVideo, once; does nothing otherwise.
    /// </summary>
    public static void RestoreOrientation()
    {
        if (m_HasSavedOrientation)
        {
            Screen.orientation = m_SavedOrientation;
            m_HasSavedOrientation = false;
        }
    }
}
