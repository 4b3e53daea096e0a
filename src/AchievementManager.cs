using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the achievement list of the logged-in school. Its requests run on StickmenNetwork.
/// </summary>
public class AchievementManager
{
    static AchievementManager m_Instance;

    public static AchievementManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new AchievementManager();
            }
            return m_Instance;
        }
    }

    private List<string> m_Achievements = new List<string>();

    /// <summary>
    /// Empty until the first answer arrives; a failed request keeps the previous list.
    /// </summary>
    public List<string> achievements
    {
        get { return m_Achievements; }
    }

    public void UpdateAchievementConfig()
    {
        int schoolId = StickmenNetwork.Instance.loginResult.schoolId;
        StickmenNetwork.Instance.Request("achievement_config?school_id=" + schoolId, null, (www) =>
        {
            if (string.IsNullOrEmpty(www.error))
            {
                AchievementConfigJson json = JsonUtility.FromJson<AchievementConfigJson>(www.text);
                m_Achievements.Clear();
                if (json != null && json.array != null)
                {
                    m_Achievements.AddRange(json.array);
                }
            }
        });
    }

    #region Web Json
    [Serializable]
    private class AchievementConfigJson
    {
        public string[] array;
    }
    #endregion
}
