using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// Fullscreen player on the panel this sits on. The panel is hidden until a video is played;
/// Escape stops the video, hides the panel and puts the orientation back.
/// </summary>
public class UnityVideoPlayerManager : MonoBehaviour
{
    public VideoPlayer m_VideoPlayer;
    /// <summary>
    /// The rect that shows the video, sized to fit the screen at the video's aspect ratio.
    /// </summary>
    public RectTransform m_VideoRect;
    /// <summary>
    /// The canvas size in portrait; swapped for the landscape orientations.
    /// </summary>
    public Vector2 m_ReferenceResolution = new Vector2(1080, 1920);

    bool m_IsShowing = false;
    ScreenOrientation m_SavedOrientation = ScreenOrientation.Portrait;

    public void doPlayVideo(string path, ScreenOrientation orientation, float aspectRatio, bool autoPlay, bool loop)
    {
        if (!m_IsShowing)
        {
            m_SavedOrientation = Screen.orientation;
            m_IsShowing = true;
        }
        gameObject.SetActive(true);
        GlobalVideoPlayerHelper.IsInUnityVideoPlaying = true;
        Screen.orientation = orientation;
        FitVideoRect(orientation, aspectRatio);

        m_VideoPlayer.isLooping = loop;
        m_VideoPlayer.url = "file://" + path;
        m_VideoPlayer.Prepare();
        if (autoPlay)
        {
            m_VideoPlayer.Play();
        }
    }

    /// <summary>
    /// Seeks to a share of the length: 0.25 of a 120 s video goes to 30 s.
    /// </summary>
    public void forceAnchorToPlayPosition(float fraction)
    {
        m_VideoPlayer.time = fraction * m_VideoPlayer.length;
    }

    /// <summary>
    /// Late, so the scene's Update still sees the video playing and leaves this Escape to it.
    /// </summary>
    void LateUpdate()
    {
        if (m_IsShowing && Input.GetKeyDown(KeyCode.Escape))
        {
            gameObject.SetActive(false);
        }
    }

    void OnDisable()
    {
        if (m_IsShowing)
        {
            m_VideoPlayer.Stop();
            Screen.orientation = m_SavedOrientation;
            GlobalVideoPlayerHelper.IsInUnityVideoPlaying = false;
            m_IsShowing = false;
        }
    }

    /// <summary>
    /// Fits the video inside the screen: a 16:9 video in landscape on 1920x1080 fills it, in
    /// portrait on 1080x1920 it becomes 1080x607.5.
    /// </summary>
    void FitVideoRect(ScreenOrientation orientation, float aspectRatio)
    {
        Vector2 area = m_ReferenceResolution;
        if (orientation == ScreenOrientation.LandscapeLeft || orientation == ScreenOrientation.LandscapeRight)
        {
            area = new Vector2(m_ReferenceResolution.y, m_ReferenceResolution.x);
        }
        if (aspectRatio > area.x / area.y)
        {
            m_VideoRect.sizeDelta = new Vector2(area.x, area.x / aspectRatio);
        }
        else
        {
            m_VideoRect.sizeDelta = new Vector2(area.y * aspectRatio, area.y);
        }
    }
}
