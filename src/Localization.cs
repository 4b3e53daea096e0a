/*
 * Maps each `Locs` key to its Chinese UI text through a lazily created single instance. Callers go
 * through `Instance.L(key)`, which reads the fixed table built with the object.
 */
using System.Collections.Generic;

/// <summary>
/// Looks up the UI text of a key. Only Chinese is provided.
/// </summary>
public class Localization
{
    /// <summary>
    /// Created on first access to `Instance` and kept for the rest of the run; the check is not
    /// locked, so it assumes a single thread.
    /// </summary>
    static Localization m_Instance;

    public static Localization Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new Localization();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Holds one entry per key; a key of `Locs` that is not listed here has no text.
    /// </summary>
    Dictionary<Locs, string> m_Texts = new Dictionary<Locs, string>()
    {
        { Locs.L_LOGIN_HINT_USER_PERMISSION, "请先阅读并同意用户协议" },
        { Locs.L_LOGIN_HINT_ENTER_USERNAME, "请输入用户名" },
        { Locs.L_LOGIN_HINT_ENTER_PASSWORD, "请输入密码" },
        { Locs.L_LOGIN_HINT_PLEASE_WAIT, "正在登录，请稍候..." },
        { Locs.L_LOGIN_HINT_SERVER_NA, "无法连接服务器，请检查网络" },
        { Locs.L_LOGIN_HINT_PASSWORD_NOT_SAME, "两次输入的密码不一致" },
        { Locs.L_LOGIN_HINT_REGISTING, "正在注册，请稍候..." },
        { Locs.L_LOGIN_HINT_ERROR_CHECK, "用户名或密码错误，请检查后重试" },
        { Locs.L_LOGIN_HINT_SCHOOL_ERROR, "学校信息有误，无法登录" },
        { Locs.L_LOGIN_HINT_SUCCESS, "登录成功" },
        { Locs.L_LOGIN_HINT_SCAN_ERROR, "获取扫描信息失败" },
        { Locs.L_LOGIN_HINT_DOWNLOAD_SPLASH_SCREEN, "正在下载启动图..." },
        { Locs.L_LOGIN_HINT_DOWNLOAD_AR_FILE, "正在下载识别文件..." },
        { Locs.L_LOGIN_REGIST_SUCCESS, "注册成功" },
        { Locs.L_REGIST_SCHOOL_NA, "请选择学校" },
        { Locs.L_REGIST_USERNAME_EXISTS, "注册失败，用户名已存在" },
        { Locs.L_BARRAGE_HINT_SUCCESS, "弹幕发送成功" },
        { Locs.L_BARRAGE_HINT_NOT_NULL, "弹幕内容不能为空" },
        { Locs.L_VIDEO_ERROR, "视频加载失败" },
        { Locs.L_VIDEO_PREPARING, "视频加载中 " },
        { Locs.L_VIDEO_EDIT_NOT_SUPPORT, "当前设备不支持播放该视频" },
    };

    public string L(Locs key)
    {
        // The dictionary indexer throws `KeyNotFoundException` for a key missing from the table,
        // rather than returning a fallback.
        return m_Texts[key];
    }
}
