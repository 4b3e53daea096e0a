/*
 * Runs the login scene. It validates the login and register forms, then, on success, walks a chain
 * of server calls in which each step starts from the previous callback: school info, scan info,
 * splash download, then the dat and XML downloads. The chain ends by showing the splash and
 * setting m_CurSplashTime; Update counts this down and then picks the next scene from global
 * settings and login permissions. Scene loading goes through asyncLoadScene, which holds
 * activation back and tracks a smoothed progress value. m_LastChoosenSchool is static, so the
 * school picked on the register screen survives reloads of this scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.IO;
using LitJson;
using System.Linq;

public class StickmenLoginController : MonoBehaviour
{
    const string ANIM_SPLASH_SCREEN_FADE_IN = "SplashScreenFadeIn";
    const string ANIM_SPLASH_SCREEN_FADE_OUT = "SplashScreenFadeOut";

    const string ANIM_REGISTER_FADE_IN = "RegisterFadeIn";
    const string ANIM_REGISTER_FADE_OUT = "RegisterFadeOut";

    [Header("UI")]
    public InputField m_InputFieldUserName; //用户名输入框
    public InputField m_InputFieldPassword; //密码输入框
    public Text m_TextHint; //登录时的提示
    public RectTransform m_SplashScreen;

    public Sprite m_DefaultSplash; //启动页的默认图
    public Toggle m_ToggleUserPermission; //用户协议开关
    public CanvasScaler m_CanvasScaler; //画布比例用于设置启动图的大小
    public Animator m_SpalshAnimator;

    [Header("Register")]
    public InputField m_IFRegisterUserName;
    public InputField m_IFRegisterPassword;
    public InputField m_IFRegisterConfirmPassword;
    public Dropdown m_DropdownSchools;
    public Text m_TextRegisterHint;
    public Toggle m_ToggleRegistPermission;

    [Header("Parameters")]
    public float m_SplashTime = 3f; //启动图延时
    public string m_WaitForNativeScene = "Entrance";
    public string m_MainPage;

    public string m_StudentSceneName = "StudentMain";

    [Header("Loading")]
    public bool m_ClampLoading = true;
    public float m_ClampedMinLoadingTime = 3f;

    /// <summary>
    /// Scales each frame's time step in asyncLoadScene; it shrinks by a factor of 0.8 whenever real
    /// progress stalls.
    /// </summary>
    private float m_MultiplySpeed = 1f;

    /// <summary>
    /// Scene that asyncLoadScene loads; Update sets it just before starting the coroutine.
    /// </summary>
    string AsyncSceneName = string.Empty;
    /// <summary>
    /// Static, so the choice outlives this component; it takes priority over m_DefaultSchool when
    /// the school list is rebuilt.
    /// </summary>
    static string m_LastChoosenSchool = string.Empty;

    /// <summary>
    /// Preselected only when no school has been chosen before.
    /// </summary>
    string m_DefaultSchool = "魔幻板指导手册";

    // Use this for initialization
    void Start()
    {
        //读取是否接受用户协议
        m_ToggleUserPermission.isOn = PlayerPrefs.GetInt("UserPermission", 0) != 0;

        // Cached credentials prefill the form; auto-login goes through OnLogin, so the agreement
        // toggle must still be on.
        var info = StickmenNetwork.Instance.cookieCache;
        if (info != null)
        {
            m_InputFieldUserName.text = info.user_name;
            m_InputFieldPassword.text = info.password;
            if (GlobalSettings.AutoLogin && !string.IsNullOrEmpty(info.user_name) && !string.IsNullOrEmpty(info.password))
            {
                OnLogin();
            }
        }
    }

    /// <summary>
    /// Splash countdown in seconds; any value above 0 means it is running. OnDownloadXmlSuccess
    /// sets it.
    /// </summary>
    float m_CurSplashTime = 0f;
    float m_AccumedLoadingTime = 0f;
    float m_ClampedLoadingProgress = 0f;
    /// <summary>
    /// True while asyncLoadScene runs; Update checks it so that no second load starts.
    /// </summary>
    bool m_InLoading = false;
    float m_PrevAsyncLoadingProgress = 0f;

    // Update is called once per frame
    void Update()
    {
        // The load starts on the frame the countdown crosses 0; the value is then no longer above
        // 0, so this block fires once per countdown.
        if (m_CurSplashTime > 0)
        {
            m_CurSplashTime -= Time.deltaTime;
            if (m_CurSplashTime <= 0)
            {
                //避免已经到加载场景的时间，但启动图下载还未完成的情况
                if (m_InLoading)
                {
                    return;
                }

                //跳到主页面
                if (GlobalSettings.UNITY_MAIN_PAGE)
                {
                    // For main-page users, LoadScene is called directly and the async load below
                    // is not started.
                    if (StickmenNetwork.Instance.loginResult != null &&
                        StickmenNetwork.Instance.loginResult.otherPermission)
                    {
                        // The name is set here, but the coroutine is not started; the scene loads
                        // synchronously instead.
                        AsyncSceneName = m_MainPage;
                        SceneManager.LoadScene(m_MainPage);
                        return;
                    }
                    else if (GlobalSettings.STICKMEN_PHASE_1)
                    {
                        AsyncSceneName = m_StudentSceneName;
                    }
                }
                else if (GlobalSettings.STICKMEN_PHASE_1)
                {
                    AsyncSceneName = m_StudentSceneName;
                }

                StartCoroutine(asyncLoadScene());
            }
        }
    }

    public void OnLogin()
    {
        // The agreement is checked first, so an unchecked toggle blocks login even with both
        // fields filled.
        if (!m_ToggleUserPermission.isOn)
        {
            m_TextHint.text = Localization.Instance.L(Locs.L_LOGIN_HINT_USER_PERMISSION);
            return;
        }
        if (string.IsNullOrEmpty(m_InputFieldUserName.text))
        {
            // An empty name or password also deletes the stored cookie data.
            GlobalSettings.DeleteCookieData();
            m_TextHint.text = Localization.Instance.L(Locs.L_LOGIN_HINT_ENTER_USERNAME);
            return;
        }
        if (string.IsNullOrEmpty(m_InputFieldPassword.text))
        {
            GlobalSettings.DeleteCookieData();
            m_TextHint.text = Localization.Instance.L(Locs.L_LOGIN_HINT_ENTER_PASSWORD);
            return;
        }
        m_TextHint.text = Localization.Instance.L(Locs.L_LOGIN_HINT_PLEASE_WAIT);
        StickmenNetwork.Instance.UserLogin(
            m_InputFieldUserName.text,
            m_InputFieldPassword.text,
            (result) =>
            {
                // Success is judged by IsLogin after the call, not by the result object;
                // result.isError only separates network failures from rejected credentials in
                // OnLoginFailed.
                if (!StickmenNetwork.Instance.IsLogin())
                {
                    OnLoginFailed(result.isError);
                }
                else
                {
                    OnLoginSuccess();
                }
            });
    }

    public void OnToggleUserPermission(bool toggled)
    {
        PlayerPrefs.SetInt("UserPermission", toggled ? 1 : 0);
    }

    public void OnToggleRegistPermission(bool toggled)
    {
        // Ignores its argument and copies the register toggle to the login toggle so the two
        // agree.
        m_ToggleUserPermission.isOn = m_ToggleRegistPermission.isOn;
    }

    //显示注册界面
    public void OnShowRegisterScreen()
    {
        // The callback rebuilds the options; code 1 with a non-null array counts as success, and
        // anything else shows the server hint.
        StickmenNetwork.Instance.GetSchoolList((schoolList) =>
        {
            if (schoolList.code == 1 && schoolList.schools != null)
            {
                m_DropdownSchools.options.Clear();
                for (int i = 0; i < schoolList.schools.Length; i++)
                {
                    var optionData = new Dropdown.OptionData();
                    optionData.text = schoolList.schools[i];
                    m_DropdownSchools.options.Add(optionData);
                    // Example: with a stored choice "B" and schools ["A","B"], index 1 is
                    // selected. With no stored choice, the default school is selected if it is in
                    // the list; otherwise the dropdown value is left as it was.
                    if (!string.IsNullOrEmpty(m_LastChoosenSchool))
                    {
                        if (schoolList.schools[i].Equals(m_LastChoosenSchool))
                        {
                            m_DropdownSchools.captionText.text = schoolList.schools[i];
                            m_DropdownSchools.value = i;
                        }
                    }
                    else if (schoolList.schools[i].Equals(m_DefaultSchool))
                    {
                        m_DropdownSchools.captionText.text = schoolList.schools[i];
                        m_DropdownSchools.value = i;
                    }
                }
            }
            else
            {
                m_TextRegisterHint.text = Localization.Instance.L(Locs.L_LOGIN_HINT_SERVER_NA);
            }
        });

        // These steps run right after the request is sent, not after the list arrives; the
        // register hint is cleared only when an animator is set.
        if (m_SpalshAnimator != null)
        {
            m_SpalshAnimator.Play(ANIM_REGISTER_FADE_IN);
            m_TextRegisterHint.text = string.Empty;
        }
        m_IFRegisterUserName.text = string.Empty;
        m_IFRegisterPassword.text = string.Empty;
        m_IFRegisterConfirmPassword.text = string.Empty;
        m_ToggleRegistPermission.isOn = m_ToggleUserPermission.isOn;
    }

    public void OnHideRegisterScreen()
    {
        if (m_SpalshAnimator != null)
        {
            m_SpalshAnimator.Play(ANIM_REGISTER_FADE_OUT);
        }
    }

    public void OnSchoolChanged(int newIdx)
    {
        // Indexes the network's list, not the dropdown, so it relies on OnShowRegisterScreen
        // adding the options in the same order.
        m_LastChoosenSchool = StickmenNetwork.Instance.schoolList.schools[newIdx];
    }

    public void OnRegisterPressed()
    {
        // Checks run in order and stop at the first failure: name, password, matching
        // confirmation, school, agreement.
        if (string.IsNullOrEmpty(m_IFRegisterUserName.text))
        {
            m_TextRegisterHint.text = Localization.Instance.L(Locs.L_LOGIN_HINT_ENTER_USERNAME);
            return;
        }
        if (string.IsNullOrEmpty(m_IFRegisterPassword.text))
        {
            m_TextRegisterHint.text = Localization.Instance.L(Locs.L_LOGIN_HINT_ENTER_PASSWORD);
            return;
        }
        if (string.IsNullOrEmpty(m_IFRegisterConfirmPassword.text) ||
            !m_IFRegisterPassword.text.Equals(m_IFRegisterConfirmPassword.text))
        {
            m_TextRegisterHint.text = Localization.Instance.L(Locs.L_LOGIN_HINT_PASSWORD_NOT_SAME);
            return;
        }
        // The school sent is the caption text, not the selected index.
        if (string.IsNullOrEmpty(m_DropdownSchools.captionText.text))
        {
            m_TextRegisterHint.text = Localization.Instance.L(Locs.L_REGIST_SCHOOL_NA);
            return;
        }
        if (!m_ToggleRegistPermission.isOn)
        {
            m_TextRegisterHint.text = Localization.Instance.L(Locs.L_LOGIN_HINT_USER_PERMISSION);
            return;
        }
        m_TextRegisterHint.text = Localization.Instance.L(Locs.L_LOGIN_HINT_REGISTING);
        StickmenNetwork.Instance.UserRegister(m_IFRegisterUserName.text, m_IFRegisterPassword.text,
            m_DropdownSchools.captionText.text, (resultCode) =>
            {
                // On success the new credentials are copied to the login form and OnLogin runs,
                // which again requires the login agreement toggle; any other result shows the
                // name-exists hint.
                if (resultCode == StickmenNetwork.RequestResult.Succeed)
                {
                    m_TextRegisterHint.text = Localization.Instance.L(Locs.L_LOGIN_REGIST_SUCCESS);
                    m_InputFieldUserName.text = m_IFRegisterUserName.text;
                    m_InputFieldPassword.text = m_IFRegisterPassword.text;
                    OnHideRegisterScreen();
                    OnLogin();
                }
                else
                {
                    m_TextRegisterHint.text = Localization.Instance.L(Locs.L_REGIST_USERNAME_EXISTS);
                }
            });
    }

    void OnLoginFailed(bool isNetworkError)
    {
        // A network error keeps the cookie data; a rejected login deletes it.
        if (isNetworkError)
        {
            LoginFailedWithHint(Locs.L_LOGIN_HINT_SERVER_NA);
        }
        else
        {
            LoginFailedWithHint(Locs.L_LOGIN_HINT_ERROR_CHECK);
            GlobalSettings.DeleteCookieData();
        }
    }

    void OnLoginSuccess()
    {
        // Accounts that log in but are neither student nor teacher are refused, and the login
        // result is cleared.
        if (!StickmenNetwork.Instance.loginResult.isStudent &&
            !StickmenNetwork.Instance.loginResult.isTeacher)
        {
            LoginFailedWithHint(Locs.L_LOGIN_HINT_SCHOOL_ERROR);
            return;
        }

        m_TextHint.text = Localization.Instance.L(Locs.L_LOGIN_HINT_SUCCESS);
        StickmenNetwork.Instance.GetSchoolInfo(
            StickmenNetwork.Instance.loginResult.school,
            (schoolInfo) =>
            {
                if (schoolInfo.isError)
                {
                    LoginFailedWithHint(Locs.L_LOGIN_HINT_SCHOOL_ERROR);
                }
                else
                {
                    OnGetSchoolInfoSuccess();
                }
            });
        //成就配置
        AchievementManager.Instance.UpdateAchievementConfig();
    }

    void OnGetSchoolInfoSuccess()
    {
        StickmenNetwork.Instance.GetScanInfo(
            (scanInfo) =>
            {
                if (scanInfo.isError)
                {
                    LoginFailedWithHint(Locs.L_LOGIN_HINT_SCAN_ERROR);
                }
                else
                {
                    OnGetScanInfoSuccess();
                }
            });
    }

    void OnGetScanInfoSuccess()
    {
        m_TextHint.text = Localization.Instance.L(Locs.L_LOGIN_HINT_DOWNLOAD_SPLASH_SCREEN);
        StickmenNetwork.Instance.DownloadResource(StickmenNetwork.Instance.schoolInfo.splash,
            (bSuccess, path, www) =>
            {
                // A failed splash download falls back to the default sprite; both branches
                // continue the chain.
                if (bSuccess && www != null && www.texture != null)
                {
                    var splashTex = www.texture;
                    // The sprite spans the whole texture, with a centred pivot.
                    var splashSprite = Sprite.Create(splashTex, new Rect(0, 0, splashTex.width, splashTex.height), new Vector2(0.5f, 0.5f));
                    m_SplashScreen.GetComponent<Image>().sprite = splashSprite;
                    SplashSpriteSizeAdapter(splashTex, m_SplashScreen, m_CanvasScaler);
                    OnDownloadSplashSuccess();
                }
                else
                {
                    m_SplashScreen.GetComponent<Image>().sprite = m_DefaultSplash;
                    OnDownloadSplashSuccess();
                }
            });
    }

    void OnDownloadSplashSuccess()
    {
        m_TextHint.text = Localization.Instance.L(Locs.L_LOGIN_HINT_DOWNLOAD_AR_FILE);
        // Whatever the dat and XML downloads return, the chain reaches OnDownloadXmlSuccess and
        // starts the splash countdown.
        StickmenNetwork.Instance.DownloadResource(StickmenNetwork.Instance.schoolInfo.datFile,
            (bSuccess, path, www) =>
            {
                if (bSuccess)
                {
                    OnDownloadDatSuccess();
                }
                else
                {
                    OnDownloadXmlSuccess();
                }
            }
        );

    }

    void OnDownloadDatSuccess()
    {
        StickmenNetwork.Instance.DownloadResource(StickmenNetwork.Instance.schoolInfo.xmlFile,
            (bSuccess, path, www) =>
            {
                if (bSuccess)
                {
                    OnDownloadXmlSuccess();
                }
                else
                {
                    OnDownloadXmlSuccess();
                }
            }
        );
    }

    void OnDownloadXmlSuccess()
    {
        if (m_SpalshAnimator != null)
        {
            m_SpalshAnimator.Play(ANIM_SPLASH_SCREEN_FADE_IN);
        }
        // Starting this countdown is what lets Update begin the scene load, e.g. 3 s later with
        // the default m_SplashTime.
        m_CurSplashTime = m_SplashTime;
    }

    void LoginFailedWithHint(Locs hint)
    {
        m_TextHint.text = Localization.Instance.L(hint);
        // The stored login result is cleared on every failure path, including failures after the
        // server accepted the login.
        StickmenNetwork.Instance.loginResult.Clear();
    }

    IEnumerator asyncLoadScene()
    {
        m_AccumedLoadingTime = 0f;
        m_ClampedLoadingProgress = 0f;
        m_InLoading = true;
        m_MultiplySpeed = 1f;
        m_PrevAsyncLoadingProgress = 0f;

        AsyncOperation asyncLoadingProgress = SceneManager.LoadSceneAsync(AsyncSceneName);
        // While activation is held back, Unity stops the reported progress at 0.9 until activation
        // is allowed.
        asyncLoadingProgress.allowSceneActivation = false;
        while (m_ClampedLoadingProgress < 1.0f)
        {
            // Example: if progress moves from 0.5 to 0.505 in one frame, the multiplier drops from
            // 1 to 0.8.
            if (asyncLoadingProgress.progress - m_PrevAsyncLoadingProgress < 0.01f)
            {
                m_MultiplySpeed *= 0.8f;
            }
            // Example with m_ClampedMinLoadingTime 3 and 0.02 s frames at speed 1: the accumulated
            // time runs 0.02, 0.04, 0.06, so the smoothed value grows by about 0.0067, 0.0133 and
            // 0.02, faster each frame.
            m_AccumedLoadingTime += m_MultiplySpeed * Time.deltaTime;
            m_ClampedLoadingProgress += m_AccumedLoadingTime / m_ClampedMinLoadingTime;
            m_ClampedLoadingProgress = Mathf.Min(1.0f, m_ClampedLoadingProgress);
            // Activation is allowed once the smoothed value has passed real progress and real
            // progress is above 0.8; the 0.9 hold point meets the second condition.
            if ((m_ClampedLoadingProgress > asyncLoadingProgress.progress && asyncLoadingProgress.progress > 0.8f)
                || m_AccumedLoadingTime > m_AccumedLoadingTime * 2)
            {
                asyncLoadingProgress.allowSceneActivation = true;
            }
            m_PrevAsyncLoadingProgress = asyncLoadingProgress.progress;
            // The smoothed value never runs ahead of real progress, so the loop ends only when the
            // load reports 1.
            m_ClampedLoadingProgress = Mathf.Min(asyncLoadingProgress.progress, m_ClampedLoadingProgress);
            yield return null;
        }
        AsyncSceneName = string.Empty;
        m_InLoading = false;
    }

    void SplashSpriteSizeAdapter(Texture2D tex, RectTransform rect, CanvasScaler scaler)
    {
        // Sizes the splash to cover the reference resolution while keeping the texture's aspect
        // ratio. Example: a 1080×1920 reference (ratio 0.5625) with a 1920×1080 texture (ratio
        // 1.778) takes the second branch, giving about 3413 wide by 1920 high, so the height fits
        // and the width overflows.
        float uiRatio = scaler.referenceResolution.x / scaler.referenceResolution.y;
        float texRatio = (float)tex.width / tex.height;

        if (uiRatio > texRatio)
        {
            // The texture is narrower than the UI, so the width fits and the height grows past the
            // reference.
            rect.sizeDelta = new Vector2(scaler.referenceResolution.x, scaler.referenceResolution.y * uiRatio / texRatio);
        }
        else
        {
            rect.sizeDelta = new Vector2(scaler.referenceResolution.x * texRatio / uiRatio, scaler.referenceResolution.y);
        }
    }
}
