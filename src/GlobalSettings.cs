using UnityEngine;

/// <summary>
/// App-wide switches, scene names and the server address. The host sets SERVER_URL at start.
/// </summary>
public static class GlobalSettings
{
    public static bool UNITY_MAIN_PAGE = false;
    public static bool STICKMEN_PHASE_1 = true;

    public const string UNITY_LOGIN_SCENE = "Login";
    public const string UNITY_MAIN_SCENE = "Main";
    public const string UNITY_TRANSITION_SCENE = "Transition";

    public static bool AutoLogin = true;

    /// <summary>
    /// Base address of the game server, with the trailing slash; request paths are appended to it.
    /// </summary>
    public static string SERVER_URL = "http://127.0.0.1:8080/";

    /// <summary>
    /// PlayerPrefs key of the saved login (user name and password as JSON).
    /// </summary>
    public const string COOKIE_DATA_KEY = "CookieData";

    public static void DeleteCookieData()
    {
        PlayerPrefs.DeleteKey(COOKIE_DATA_KEY);
    }
}
