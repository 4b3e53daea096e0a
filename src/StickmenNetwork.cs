using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

/// <summary>
/// Talks to the game server and keeps what it answered. Placed in the login scene and kept across
/// scenes; a second one from a reloaded login scene removes itself.
/// </summary>
public class StickmenNetwork : MonoBehaviour
{
    public enum RequestResult
    {
        Succeed,
        Failed,
    }

    /// <summary>
    /// PlayerPrefs key of the map from video url to thumbnail url of the downloaded videos.
    /// </summary>
    const string VIDEO_THUMB_CACHE_KEY = "VideoThumbCache";

    static StickmenNetwork m_Instance;

    /// <summary>
    /// Null until the first one has awoken.
    /// </summary>
    public static StickmenNetwork Instance
    {
        get { return m_Instance; }
    }

    private LoginResult m_LoginResult = new LoginResult();
    private SchoolList m_SchoolList = new SchoolList();
    private SchoolInfo m_SchoolInfo = new SchoolInfo();
    private ScanInfo m_ScanInfo = new ScanInfo();
    private BarrageInfo m_BarrageInfo = new BarrageInfo();
    private IOSCheckConfig m_IOSCheckConfig;

    public LoginResult loginResult
    {
        get { return m_LoginResult; }
    }

    public SchoolList schoolList
    {
        get { return m_SchoolList; }
    }

    public SchoolInfo schoolInfo
    {
        get { return m_SchoolInfo; }
    }

    public ScanInfo scanInfo
    {
        get { return m_ScanInfo; }
    }

    public BarrageInfo barrageInfo
    {
        get { return m_BarrageInfo; }
    }

    /// <summary>
    /// Null until the answer of the check request has arrived.
    /// </summary>
    public IOSCheckConfig iosCheckConfig
    {
        get { return m_IOSCheckConfig; }
    }

    /// <summary>
    /// The login saved after the last accepted one, null when there is none.
    /// </summary>
    public CookieData cookieCache
    {
        get
        {
            string json = PlayerPrefs.GetString(GlobalSettings.COOKIE_DATA_KEY, string.Empty);
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            return JsonMapper.ToObject<CookieData>(json);
        }
    }

    /// <summary>
    /// Video url to thumbnail url of every video downloaded so far, kept across runs.
    /// </summary>
    public Dictionary<string, string> videoThumbCache
    {
        get
        {
            string json = PlayerPrefs.GetString(VIDEO_THUMB_CACHE_KEY, string.Empty);
            if (string.IsNullOrEmpty(json))
            {
                return new Dictionary<string, string>();
            }
            return JsonMapper.ToObject<Dictionary<string, string>>(json);
        }
    }

    void Awake()
    {
        if (m_Instance != null && m_Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        m_Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        Request("ios_check", null, (www) =>
        {
            if (string.IsNullOrEmpty(www.error))
            {
                m_IOSCheckConfig = JsonUtility.FromJson<IOSCheckConfig>(www.text);
            }
        });
    }

    /// <summary>
    /// Sends a request to SERVER_URL + path, a GET without a form, a POST with one, and calls back
    /// with the finished WWW, failed or not.
    /// </summary>
    public void Request(string path, WWWForm form, Action<WWW> callback)
    {
        StartCoroutine(request(path, form, callback));
    }

    IEnumerator request(string path, WWWForm form, Action<WWW> callback)
    {
        WWW www = (form == null) ? new WWW(GlobalSettings.SERVER_URL + path) : new WWW(GlobalSettings.SERVER_URL + path, form);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogWarning("Request " + path + " failed: " + www.error);
        }
        callback(www);
    }

    public void UserLogin(string userName, string password, Action<LoginResult> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("user_name", userName);
        form.AddField("password", password);
        Request("login", form, (www) =>
        {
            m_LoginResult.Clear();
            if (!string.IsNullOrEmpty(www.error))
            {
                m_LoginResult.isError = true;
            }
            else
            {
                LoginJson json = JsonUtility.FromJson<LoginJson>(www.text);
                if (json != null && json.code == 1)
                {
                    m_LoginResult.isLogin = true;
                    m_LoginResult.schoolId = json.school_id;
                    m_LoginResult.school = json.school;
                    m_LoginResult.isStudent = json.is_student;
                    m_LoginResult.isTeacher = json.is_teacher;
                    m_LoginResult.otherPermission = json.other_permission;

                    CookieData cookie = new CookieData();
                    cookie.user_name = userName;
                    cookie.password = password;
                    PlayerPrefs.SetString(GlobalSettings.COOKIE_DATA_KEY, JsonMapper.ToJson(cookie));
                }
            }
            callback(m_LoginResult);
        });
    }

    public bool IsLogin()
    {
        return m_LoginResult.isLogin;
    }

    public void UserLogout()
    {
        m_LoginResult.Clear();
        GlobalSettings.DeleteCookieData();
    }

    public void UserRegister(string userName, string password, string school, Action<RequestResult> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("user_name", userName);
        form.AddField("password", password);
        form.AddField("school", school);
        Request("register", form, (www) =>
        {
            RequestResult result = RequestResult.Failed;
            if (string.IsNullOrEmpty(www.error))
            {
                CodeJson json = JsonUtility.FromJson<CodeJson>(www.text);
                if (json != null && json.code == 1)
                {
                    result = RequestResult.Succeed;
                }
            }
            callback(result);
        });
    }

    /// <summary>
    /// A received list replaces the kept one before the callback; a failed request hands over an
    /// empty list (code 0) and keeps the old one, which the dropdown options still come from.
    /// </summary>
    public void GetSchoolList(Action<SchoolList> callback)
    {
        Request("school_list", null, (www) =>
        {
            if (string.IsNullOrEmpty(www.error))
            {
                m_SchoolList = JsonUtility.FromJson<SchoolList>(www.text);
                callback(m_SchoolList);
            }
            else
            {
                callback(new SchoolList());
            }
        });
    }

    public void GetSchoolInfo(string school, Action<SchoolInfo> callback)
    {
        Request("school_info?school=" + Uri.EscapeDataString(school), null, (www) =>
        {
            m_SchoolInfo.Clear();
            if (string.IsNullOrEmpty(www.error))
            {
                SchoolInfoUtils.ParseFromJsonString(www.text, ref m_SchoolInfo);
            }
            callback(m_SchoolInfo);
        });
    }

    /// <summary>
    /// Fetches the scan items of the logged-in school.
    /// </summary>
    public void GetScanInfo(Action<ScanInfo> callback)
    {
        Request("scan_info?school_id=" + m_LoginResult.schoolId, null, (www) =>
        {
            m_ScanInfo.Clear();
            if (string.IsNullOrEmpty(www.error))
            {
                ScanInfoUtils.ParseFromJsonString(www.text, ref m_ScanInfo);
            }
            callback(m_ScanInfo);
        });
    }

    /// <summary>
    /// The callback runs only when the server accepted the barrage.
    /// </summary>
    public void SendBarrage(int id, string text, Action callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", id.ToString());
        form.AddField("text", text);
        Request("barrage", form, (www) =>
        {
            if (string.IsNullOrEmpty(www.error))
            {
                CodeJson json = JsonUtility.FromJson<CodeJson>(www.text);
                if (json != null && json.code == 1)
                {
                    callback();
                }
            }
        });
    }

    /// <summary>
    /// Where a resource is kept on the device: the file name of the url under persistentDataPath.
    /// </summary>
    public static string GetLocalPath(string url)
    {
        return Application.persistentDataPath + "/" + Path.GetFileName(url);
    }

    /// <summary>
    /// Gets a resource by its url (relative ones are on the server). A file already kept under
    /// GetLocalPath is read from disk; otherwise it is downloaded and kept there. Calls back with
    /// success, the local path and the WWW. An empty url fails at once and returns null.
    /// </summary>
    public WWW DownloadResource(string url, Action<bool, string, WWW> callback, object userData = null)
    {
        if (string.IsNullOrEmpty(url))
        {
            callback(false, string.Empty, null);
            return null;
        }
        string localPath = GetLocalPath(url);
        bool isLocal = File.Exists(localPath);
        WWW www;
        if (isLocal)
        {
            www = new WWW("file://" + localPath);
        }
        else
        {
            www = new WWW(url.Contains("://") ? url : GlobalSettings.SERVER_URL + url);
        }
        StartCoroutine(downloadResource(www, localPath, isLocal, callback));
        return www;
    }

    IEnumerator downloadResource(WWW www, string localPath, bool isLocal, Action<bool, string, WWW> callback)
    {
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogWarning("Download of " + Path.GetFileName(localPath) + " failed: " + www.error);
            callback(false, localPath, www);
            yield break;
        }
        if (!isLocal)
        {
            File.WriteAllBytes(localPath, www.bytes);
        }
        callback(true, localPath, www);
    }

    public void AddVideoThumbCache(string videoUrl, string thumbUrl)
    {
        Dictionary<string, string> cache = videoThumbCache;
        cache[videoUrl] = thumbUrl;
        PlayerPrefs.SetString(VIDEO_THUMB_CACHE_KEY, JsonMapper.ToJson(cache));
    }

    #region Web Json
    /// <summary>
    /// Field names match the server's snake_case keys, since JsonUtility maps by name.
    /// </summary>
    [Serializable]
    public class SchoolList
    {
        public int code;
        public string[] schools;
    }

    [Serializable]
    public class IOSCheckConfig
    {
        public string url;
    }

    /// <summary>
    /// The saved login, written and read with LitJson.
    /// </summary>
    public class CookieData
    {
        public string user_name;
        public string password;
    }

    [Serializable]
    private class LoginJson
    {
        public int code;
        public int school_id;
        public string school;
        public bool is_student;
        public bool is_teacher;
        public bool other_permission;
    }

    [Serializable]
    private class CodeJson
    {
        public int code;
    }
    #endregion
}
