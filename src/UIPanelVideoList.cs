using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The local video page's list: one item per downloaded video, showing its thumbnail; pressing it
/// plays the video in the fullscreen player.
/// </summary>
public class UIPanelVideoList : MonoBehaviour
{
    public GameObject m_ItemPrefab; //列表项，带缩略图Image和Button
    public RectTransform m_Content; //列表项的父节点
    public UnityVideoPlayerManager m_Player;

    List<GameObject> m_Items = new List<GameObject>();

    public int videoCount
    {
        get { return m_Items.Count; }
    }

    public void RefreshList()
    {
        foreach (var item in m_Items)
        {
            Destroy(item);
        }
        m_Items.Clear();

        foreach (var video in StickmenNetwork.Instance.videoThumbCache)
        {
            string videoPath = StickmenNetwork.GetLocalPath(video.Key);
            if (!File.Exists(videoPath))
            {
                continue;
            }
            GameObject item = Instantiate(m_ItemPrefab, m_Content, false);
            item.SetActive(true);
            m_Items.Add(item);

            Image thumbImage = item.GetComponentInChildren<Image>(true);
            // The thumbnail was kept with the video, so this reads it from disk.
            StickmenNetwork.Instance.DownloadResource(video.Value, (bSuccess, path, www) =>
            {
                // The item may have been removed by a later refresh.
                if (bSuccess && thumbImage != null && www.texture != null)
                {
                    Texture2D tex = www.texture;
                    thumbImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                }
            });
            item.GetComponentInChildren<Button>(true).onClick.AddListener(() => PlayVideo(videoPath, thumbImage));
        }
    }

    /// <summary>
    /// The aspect ratio comes from the thumbnail, 16:9 until it has loaded; a wide video plays in
    /// landscape.
    /// </summary>
    void PlayVideo(string path, Image thumbImage)
    {
        float aspectRatio = 16f / 9f;
        if (thumbImage.sprite != null && thumbImage.sprite.texture != null)
        {
            aspectRatio = (float)thumbImage.sprite.texture.width / thumbImage.sprite.texture.height;
        }
        ScreenOrientation orientation = aspectRatio > 1f ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
        m_Player.doPlayVideo(path, orientation, aspectRatio, true, false);
    }
}
