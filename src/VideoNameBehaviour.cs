using UnityEngine;

/// <summary>
/// On the AR video prefab's root. Each property hands its value to the NetworkVideoPlaybackBehaviour
/// below; the root is still inactive when they are set, so it is looked up each time.
/// </summary>
public class VideoNameBehaviour : MonoBehaviour
{
    private string m_VideoUrl;
    private string m_ThumbUrl;
    private string m_ScanThumbUrl;
    private string m_VideoColor;
    private bool m_VideoColorOpen;
    private int m_PlayingModel;
    private int m_PlayingStyle;
    private bool m_BulletShow;

    NetworkVideoPlaybackBehaviour videoPlayback
    {
        get { return GetComponentInChildren<NetworkVideoPlaybackBehaviour>(true); }
    }

    public string videoUrl
    {
        get { return m_VideoUrl; }
        set
        {
            m_VideoUrl = value;
            videoPlayback.url = value;
        }
    }

    public string thumbUrl
    {
        get { return m_ThumbUrl; }
        set
        {
            m_ThumbUrl = value;
            videoPlayback.thumb = value;
        }
    }

    public string scanThumbUrl
    {
        get { return m_ScanThumbUrl; }
        set
        {
            m_ScanThumbUrl = value;
            videoPlayback.scan_thumb = value;
        }
    }

    public string videoColor
    {
        get { return m_VideoColor; }
        set
        {
            m_VideoColor = value;
            videoPlayback.m_videoColor = value;
        }
    }

    public bool videoColorOpen
    {
        get { return m_VideoColorOpen; }
        set
        {
            m_VideoColorOpen = value;
            videoPlayback.m_videoColorOpen = value;
        }
    }

    public int playingModel
    {
        get { return m_PlayingModel; }
        set
        {
            m_PlayingModel = value;
            videoPlayback.m_playingModel = value;
        }
    }

    public int playingStyle
    {
        get { return m_PlayingStyle; }
        set
        {
            m_PlayingStyle = value;
            videoPlayback.m_playingStyle = value;
        }
    }

    public bool bulletShow
    {
        get { return m_BulletShow; }
        set
        {
            m_BulletShow = value;
            videoPlayback.m_BulletShow = value;
        }
    }
}
