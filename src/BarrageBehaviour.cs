using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On the AR video prefab's root. While it is active, barrages are switched on and its video shows
/// them (bullet_show), the barrages of this run enter one by one from the right of the barrage
/// area, cross it in rows and are removed once they have left it on the left.
/// </summary>
public class BarrageBehaviour : MonoBehaviour
{
    public float m_SpawnInterval = 1f; //弹幕出现的间隔(秒)
    public float m_Speed = 200f; //弹幕移动速度(每秒UI单位)
    public int m_Rows = 3; //弹幕行数

    /// <summary>
    /// Every barrage on screen, of all behaviours, so DestroyAllBarrages can clear the area.
    /// </summary>
    static List<GameObject> s_Barrages = new List<GameObject>();

    StickmenGameController m_GameController;
    NetworkVideoPlaybackBehaviour m_Video;
    List<RectTransform> m_Barrages = new List<RectTransform>();
    int m_NextItem = 0;
    float m_SpawnCountdown = 0f;

    void Start()
    {
        m_GameController = GameObject.Find("StickmenGameController").GetComponent<StickmenGameController>();
        m_Video = GetComponentInChildren<NetworkVideoPlaybackBehaviour>(true);
    }

    void Update()
    {
        RectTransform area = m_GameController.m_BarrageCanvas.GetComponent<RectTransform>();
        var items = StickmenNetwork.Instance.barrageInfo.items;

        if (m_GameController.barrageEnabled && m_Video.m_BulletShow)
        {
            m_SpawnCountdown -= Time.deltaTime;
            if (m_SpawnCountdown <= 0 && m_NextItem < items.Count)
            {
                SpawnBarrage(items[m_NextItem].text, area);
                m_NextItem++;
                m_SpawnCountdown = m_SpawnInterval;
            }
        }

        // Barrages removed by DestroyAllBarrages read as null here and are dropped.
        m_Barrages.RemoveAll(barrage => barrage == null);
        for (int i = m_Barrages.Count - 1; i >= 0; i--)
        {
            RectTransform barrage = m_Barrages[i];
            Vector2 pos = barrage.anchoredPosition;
            pos.x -= m_Speed * Time.deltaTime;
            barrage.anchoredPosition = pos;
            if (pos.x < -(area.sizeDelta.x + barrage.sizeDelta.x) / 2)
            {
                m_Barrages.RemoveAt(i);
                s_Barrages.Remove(barrage.gameObject);
                Destroy(barrage.gameObject);
            }
        }
    }

    /// <summary>
    /// Places the barrage just right of the area, centred on its row; rows are taken in turn from
    /// the top.
    /// </summary>
    void SpawnBarrage(string text, RectTransform area)
    {
        GameObject obj = Instantiate(m_GameController.m_BarragePrefab, m_GameController.m_BarrageCanvas.transform, false);
        obj.SetActive(true);
        obj.GetComponent<Text>().text = text;

        RectTransform rect = obj.GetComponent<RectTransform>();
        float rowHeight = area.sizeDelta.y / m_Rows;
        int row = m_NextItem % m_Rows;
        rect.anchoredPosition = new Vector2((area.sizeDelta.x + rect.sizeDelta.x) / 2, area.sizeDelta.y / 2 - (row + 0.5f) * rowHeight);

        m_Barrages.Add(rect);
        s_Barrages.Add(obj);
    }

    /// <summary>
    /// Plays the barrages again from the first one.
    /// </summary>
    public void RestartBarrage()
    {
        m_NextItem = 0;
        m_SpawnCountdown = 0f;
    }

    public static void DestroyAllBarrages()
    {
        foreach (var barrage in s_Barrages)
        {
            if (barrage != null)
            {
                Destroy(barrage);
            }
        }
        s_Barrages.Clear();
    }
}
