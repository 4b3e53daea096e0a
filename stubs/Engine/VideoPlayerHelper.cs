// Stand-in for Vuforia's native on-texture video player wrapper, which can't be had here. Nothing
// is decoded: size and length come from the file, and the position follows the engine's time.
using System.IO;
using UnityEngine;
using Vuforia;

public class VideoPlayerHelper
{
    public enum MediaState { REACHED_END, PAUSED, STOPPED, PLAYING, READY, NOT_READY, ERROR, PLAYING_FULLSCREEN }
    public enum MediaType { ON_TEXTURE, FULLSCREEN, ON_TEXTURE_FULLSCREEN }

    string m_Filename;
    MediaType m_Type;
    MediaState m_State = MediaState.NOT_READY;
    int m_Width, m_Height;
    float m_Length, m_Position, m_PlayStartTime;
    bool m_Inited;

    public void SetFilename(string filename) { m_Filename = filename; }

    public bool Init(VuforiaRenderer.RendererAPI rendererAPI) { return m_Inited = true; }

    public bool Deinit()
    {
        Pause();
        m_Inited = false;
        m_State = MediaState.NOT_READY;
        return true;
    }

    /// <summary>False for a missing or unreadable file; READY after a good load.</summary>
    public bool Load(string filename, MediaType requestedType, bool playOnTextureImmediately, float seekPosition)
    {
        m_Filename = filename;
        m_Type = requestedType;
        if (!m_Inited || !File.Exists(filename) || !MediaInfo.TryReadVideo(filename, out m_Width, out m_Height, out double seconds))
        {
            m_State = MediaState.ERROR;
            return false;
        }
        m_Length = (float)seconds;
        m_Position = Mathf.Clamp(seekPosition, 0, m_Length);
        m_State = MediaState.READY;
        if (playOnTextureImmediately)
            Play(false, m_Position);
        return true;
    }

    public MediaState GetStatus() { return m_State; }
    public bool IsPlayableOnTexture() { return m_Type != MediaType.FULLSCREEN; }
    /// <summary>
    /// The texture pointer is ignored and no frames are ever written to it; the result only
    /// reflects whether loading failed. Vuforia's helper instead hands the texture to its native
    /// player, which renders video frames into it.
    /// </summary>
    public bool SetVideoTexturePtr(System.IntPtr texturePtr) { return m_State != MediaState.ERROR; }
    public int GetVideoWidth() { return m_Width; }
    public int GetVideoHeight() { return m_Height; }
    public float GetLength() { return m_Length; }

    /// <summary>Moves the position on with the time played and tells when the end is reached.</summary>
    public MediaState UpdateVideoData()
    {
        if (m_State == MediaState.PLAYING || m_State == MediaState.PLAYING_FULLSCREEN)
        {
            m_Position = Mathf.Min(m_Length, m_Position + Time.time - m_PlayStartTime);
            m_PlayStartTime = Time.time;
            if (m_Position >= m_Length)
                m_State = MediaState.REACHED_END;
        }
        return m_State;
    }

    public float GetCurrentPosition()
    {
        UpdateVideoData();
        return m_Position;
    }

    /// <summary>A negative seek position plays on from where it is.</summary>
    public bool Play(bool fullScreen, float seekPosition)
    {
        if (m_State == MediaState.ERROR || m_State == MediaState.NOT_READY)
            return false;
        if (seekPosition >= 0)
            m_Position = Mathf.Min(seekPosition, m_Length);
        if (fullScreen)
            Handheld.PlayFullScreenMovie(m_Filename);
        m_PlayStartTime = Time.time;
        m_State = fullScreen ? MediaState.PLAYING_FULLSCREEN : MediaState.PLAYING;
        return true;
    }

    public bool Pause()
    {
        if (m_State != MediaState.PLAYING && m_State != MediaState.PLAYING_FULLSCREEN)
            return false;
        UpdateVideoData();
        m_State = MediaState.PAUSED;
        return true;
    }

    public bool Stop()
    {
        if (m_State == MediaState.ERROR || m_State == MediaState.NOT_READY)
            return false;
        m_Position = 0;
        m_State = MediaState.STOPPED;
        return true;
    }

    public bool SeekTo(float position)
    {
        UpdateVideoData();
        m_Position = Mathf.Clamp(position, 0, m_Length);
        return true;
    }

    public void OnPause() { Pause(); }
}
