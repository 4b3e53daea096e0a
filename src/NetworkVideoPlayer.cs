using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// The player component is fetched in Start, so Update relies on it existing on the same object.
/// </summary>
[RequireComponent(typeof(VideoPlayer))]
public class NetworkVideoPlayer : MonoBehaviour {
    private VideoPlayer m_VideoPlayer;

    public string m_FilePath;

    // Use this for initialization
    void Start () {
        m_VideoPlayer = GetComponent<VideoPlayer>();
    }
	
	// Update is called once per frame
	void Update () {
        // A touch counts only in the frame it begins, so a held finger acts once.
        if (Input.GetKeyDown(KeyCode.Space) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)) {
            // An empty url marks that the clip has not been downloaded yet; once set, taps only
            // toggle play and pause.
            if (string.IsNullOrEmpty(m_VideoPlayer.url)) {
                StickmenNetwork.Instance.DownloadResource(m_FilePath, delegate (bool bSuccess, string path, WWW www) {
                    if (bSuccess) {
                        m_VideoPlayer.url = "file://" + path;
                        m_VideoPlayer.Prepare();
                        m_VideoPlayer.Play();
                    }
                }, null);
            } else if (m_VideoPlayer.isPlaying) {
                m_VideoPlayer.Pause();
            } else {
                m_VideoPlayer.Play();
            }
        }
    }
}
