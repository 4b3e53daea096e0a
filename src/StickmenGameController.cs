/*
 * Drives the AR scan screen. Start schedules loading of the school's tracking dataset. Update
 * configures matching trackables once, shows the hint and enables the send button depending on
 * whether any target is tracked, handles Escape and dims the barrage area. Each recognised target
 * gets a video prefab child filled from the scan item whose arName equals the target name, and the
 * same arName match picks the item id when a barrage is sent. Switching to the local video page
 * turns tracking and the camera off, and switching back turns them on again after a delay.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

using UnityEngine.Video;

using System;
using System.Collections.Generic;

using System.Linq;
using Vuforia;

//Game的控制主要体现在视频播放控制，功能按钮控制和与服务器交互
public class StickmenGameController : MonoBehaviour
{
    const string ANIM_FADE_IN = "FadeIn";
    const string ANIM_FADE_OUT = "FadeOut";

    [Header("UI")]
    public RectTransform m_FullScreenBlack; //全屏黑色，供切换场景时盖住
    public RectTransform m_ScanPage;
    public RectTransform m_LocalVideoPage; //本地视频页面
    public RectTransform m_QuitConfirmPage; //退出确认页面
    public Button m_BarrageBtn; //弹幕按钮
    public Sprite m_BarrageEnabledSprite;
    public Sprite m_BarrageDisabledSprite;
    public Text m_HintText; //提示文本
    public Button m_SendBarrageBtn; //发送弹幕
    public InputField m_SendBarrageInputField; //弹幕编辑框

    [Header("UI - Barrage Area")]
    public CanvasGroup m_BarrageCanvas;

    /// <summary>
    /// Set by setBarrageLastingHighlight and cleared by Update once the countdown runs out; while
    /// true the barrage area stays at alpha 1.
    /// </summary>
    bool m_IsBarrageInHighLight = false;
    /// <summary>
    /// Seconds the barrage area stays at full opacity after a highlight. With the default of 5,
    /// Update fades it to alpha 0.5 after about 5 s.
    /// </summary>
    public float m_BarrageHightlightLastingTime = 5f;
    /// <summary>
    /// Countdown in seconds that Update consumes; OnSendBarrage shortens it after a successful
    /// send.
    /// </summary>
    float m_TimeRemainInHightLight = 0f;
    public UITextAutoHide m_BarrageHint;
    public RectTransform m_ObtainImageBtn; //获取官网新视频
    [Header("UI-Video")]
    public UIPanelVideoList m_VideoList;
    public RectTransform m_NoVideoHint;

    private bool m_IsBarrageEnabled = true; //是否开启弹幕显示
    private string m_ImageWebSite = string.Empty;

    [Header("Prefabs")]
    public GameObject m_ARVideoPrefab; //动态关联的视频
    public GameObject m_BarragePrefab; //弹幕对象

    [Header("Paramters")]
    public string m_LoadingVideo = string.Empty;
    /// <summary>
    /// Stays false until ConfigTrackable finds at least one trackable behaviour, so the setup is
    /// retried every frame until targets exist and never runs again after that.
    /// </summary>
    bool m_IsTrackableConfigged = false;

    /// <summary>
    /// Decides what Escape does in Update: true goes back to the scan page, false starts logout.
    /// </summary>
    bool m_IsInLocalPage = false;

    [Header("Device Orientation")]
    public DisplayOrientation m_OrientationControl; //横竖屏控制


    public UnityVideoPlayerManager m_CustomPlayer;

    /// <summary>
    /// Read-only view of the flag that OnToogleBarrage flips.
    /// </summary>
    public bool barrageEnabled { get { return m_IsBarrageEnabled; } }

    void Awake()
    {
        // Records one custom event when the scene wakes, keyed by the AR_Scan name, with the
        // school id as "S_" plus the number, e.g. "S_12" for school 12.
        var evParam = new Dictionary<string, object>();
        int sid = StickmenNetwork.Instance.loginResult.schoolId;
        evParam.Add(StickmenTalkingDataUtils.CustomEvent.AR_Scan.ToString(), "S_" + sid);
        TalkingDataGA.OnEvent(StickmenTalkingDataUtils.CustomEvent.AR_Scan.ToString(), evParam);
    }

    // Use this for initialization
    void Start()
    {
        // Invoke finds the method by its name string, so renaming LoadVuforiaDataset breaks this
        // call without a compile error; the same holds for "EnableVuforia" below.
        Invoke("LoadVuforiaDataset", 0.05f);

        m_ObtainImageBtn.gameObject.SetActive(false);
    }

    public void DisplayLoadingVideo()
    {
    }

    public void HideFullScreenBlack()
    {
        m_FullScreenBlack.gameObject.SetActive(false);
    }

    public void EnableVuforia()
    {
        // Toggles every trackable component in the scene, configured or not, then starts the
        // camera; DisableVuforia mirrors this with Stop.
        TrackableBehaviour[] objs = FindObjectsOfType<TrackableBehaviour>();
        foreach (var trackable in objs)
        {
            trackable.enabled = true;
        }
        CameraDevice.Instance.Start();
    }

    public void DisableVuforia()
    {
        TrackableBehaviour[] objs = FindObjectsOfType<TrackableBehaviour>();
        foreach (var trackable in objs)
        {
            trackable.enabled = false;
        }
        CameraDevice.Instance.Stop();
    }

    /// <summary>
    /// Runs once a frame, as GetKeyDown is sampled per frame, so each Escape press is handled once.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape is ignored while a full-screen video is playing.
            if (GlobalVideoPlayerHelper.IsInUnityVideoPlaying)
            {
                return;
            }
            if (m_IsInLocalPage)
            {
                OnSwitchToScanPage();
            }
            else
            {
                OnLogout();
            }
        }

        // After the first successful pass this returns at once because of the flag.
        ConfigTrackable();
        // At least one tracked target hides the scan hint and allows sending; with none, sending
        // is blocked.
        var activeTrackable = TrackerManager.Instance.GetStateManager().GetActiveTrackableBehaviours();
        if (activeTrackable.Count() > 0)
        {
            m_HintText.gameObject.SetActive(false);
            m_SendBarrageBtn.interactable = true;
        }
        else
        {
            m_HintText.gameObject.SetActive(true);
            m_SendBarrageBtn.interactable = false;
        }

        if (m_IsBarrageInHighLight)
        {
            // Example: with the default 5 s at 60 fps, about 300 frames pass before alpha drops to
            // 0.5.
            m_TimeRemainInHightLight -= Time.deltaTime;
            if (m_TimeRemainInHightLight < 0)
            {
                m_BarrageCanvas.alpha = 0.5f;
                m_IsBarrageInHighLight = false;
            }
        }
    }

    public void OnLogout()
    {
        // With the main page enabled, users with the extra permission go back to the main scene;
        // in phase 1 a confirmation page opens first; otherwise the native side is told the AR
        // scan scene finished before the transition scene loads.
        if (GlobalSettings.UNITY_MAIN_PAGE && StickmenNetwork.Instance.loginResult.otherPermission)
        {
            SceneManager.LoadScene(GlobalSettings.UNITY_MAIN_SCENE);
        }
        else if (GlobalSettings.STICKMEN_PHASE_1)
        {
            m_QuitConfirmPage.gameObject.SetActive(true);
        }
        else
        {
            NativeInteractive.SetUnitySceneFinish(NativeInteractive.InnerSceneType.AR_SCAN);
            SceneManager.LoadScene(GlobalSettings.UNITY_TRANSITION_SCENE);
        }
    }

    public void OnConfirmLogout()
    {
        // Without the network singleton the method only logs and stays in this scene.
        if (StickmenNetwork.Instance == null)
        {
            Debug.Log("编辑器中，只能从登录界面进入时，才能退出");
            return;
        }
        StickmenNetwork.Instance.UserLogout();

        SceneManager.LoadScene(GlobalSettings.UNITY_LOGIN_SCENE);
    }

    public void OnCancelLogout()
    {
        m_QuitConfirmPage.gameObject.SetActive(false);
    }

    public void OnToogleBarrage()
    {
        // Both directions clear the barrages already shown and restart the highlight.
        m_IsBarrageEnabled = !m_IsBarrageEnabled;
        if (m_IsBarrageEnabled)
        {
            m_BarrageBtn.GetComponent<Image>().sprite = m_BarrageEnabledSprite;
        }
        else
        {
            m_BarrageBtn.GetComponent<Image>().sprite = m_BarrageDisabledSprite;
        }
        //删除所有弹幕
        BarrageBehaviour.DestroyAllBarrages();
        //点击弹幕开关，保持高亮
        setBarrageLastingHighlight();
    }

    public void setBarrageLastingHighlight()
    {
        // Restarts the countdown from the full lasting time even if a highlight is already
        // running.
        m_IsBarrageInHighLight = true;
        m_TimeRemainInHightLight = m_BarrageHightlightLastingTime;
        m_BarrageCanvas.alpha = 1f;
    }


    public void OnSendBarrage()
    {
        // An empty field sends nothing; it only shows the not-null hint, with the highlight so the
        // hint is visible.
        if (m_SendBarrageInputField.text.Length > 0)
        {
            var activeTrackable = TrackerManager.Instance.GetStateManager().GetActiveTrackableBehaviours();
            if (activeTrackable.Count() > 0)
            {
                var items = StickmenNetwork.Instance.scanInfo.items;
                // Because of the outer break, only the first active trackable is examined; the
                // barrage goes to the first scan item whose arName equals its name, and a target
                // with no matching item sends nothing.
                foreach (var trackable in activeTrackable)
                {
                    foreach (var item in items)
                    {
                        if (trackable.TrackableName == item.arName)
                        {
                            // The sent text is added locally; the field is cleared only if it was
                            // not edited before the server answered.
                            string text = m_SendBarrageInputField.text;
                            // The callback appends the sent text to the cached barrage list, shows
                            // the success hint and re-highlights the area.
                            StickmenNetwork.Instance.SendBarrage(item.id, text, () =>
                            {
                                var barrageInfo = new BarrageInfo.BarrageInfoItem();
                                barrageInfo.text = text;
                                StickmenNetwork.Instance.barrageInfo.items.Add(barrageInfo);
                                if (m_SendBarrageInputField.text == text)
                                    m_SendBarrageInputField.text = string.Empty;

                                m_BarrageHint.text = Localization.Instance.L(Locs.L_BARRAGE_HINT_SUCCESS);
                                setBarrageLastingHighlight();

                                //成功发送后，保持显示只能显示1s
                                m_TimeRemainInHightLight = 1f;
                            });
                            break;
                        }
                    }
                    break;
                }
            }
        }
        else
        {
            setBarrageLastingHighlight();

            m_BarrageHint.text = Localization.Instance.L(Locs.L_BARRAGE_HINT_NOT_NULL);

        }
    }

    public void OnSwitchToLocalVideoPage()
    {
        // Without the page, only orientation and tracking are changed.
        if (m_LocalVideoPage != null)
        {
            var anim = m_LocalVideoPage.GetComponent<Animator>();
            if (anim != null)
            {
                anim.Play(ANIM_FADE_IN);
            }
            // The list is refreshed before its count is read, so the empty hint matches the
            // current content.
            m_VideoList.RefreshList();
            if (m_NoVideoHint != null)
            {
                if (m_VideoList.videoCount > 0)
                {
                    m_NoVideoHint.gameObject.SetActive(false);
                }
                else
                {
                    m_NoVideoHint.gameObject.SetActive(true);
                }
            }
        }
        // Orientation control is off while local videos are browsed and is restored by
        // OnSwitchToScanPage.
        m_OrientationControl.enabled = false;
        m_IsInLocalPage = true;
        // Cancels a re-enable still pending from a recent switch to the scan page, which would
        // otherwise turn tracking on under this page 0.5 s later.
        CancelInvoke("EnableVuforia");
        DisableVuforia();
    }

    public void OnSwitchToScanPage()
    {
        if (m_LocalVideoPage != null)
        {
            var anim = m_LocalVideoPage.GetComponent<Animator>();
            if (anim != null)
            {
                anim.Play(ANIM_FADE_OUT);
            }
        }

        m_IsInLocalPage = false;
        m_OrientationControl.enabled = true;
        // Tracking comes back 0.5 s after the fade-out starts; OnSwitchToLocalVideoPage cancels
        // this if the user returns within that window.
        Invoke("EnableVuforia", 0.5f);
    }

    public void ObtainImageFromWeb()
    {
        // Does nothing until a config has been received.
        if (StickmenNetwork.Instance.iosCheckConfig != null)
        {
            Application.OpenURL(StickmenNetwork.Instance.iosCheckConfig.url);
        }
    }

    /// <summary>
    /// Returns the given path unchanged.
    /// </summary>
    public static string GetRealLocalPath(string localPath)
    {
        return localPath;
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Runs on resume only, not when the app is paused.
        if (!pauseStatus)
        {
            GlobalVideoPlayerHelper.RestoreOrientation();
        }
    }

    void LoadVuforiaDataset()
    {
        // A missing school info or either empty file name skips loading and leaves the tracker as
        // it was.
        var datFileName = StickmenNetwork.Instance.schoolInfo == null ? string.Empty : StickmenNetwork.Instance.schoolInfo.datFile;
        var xmlFileName = StickmenNetwork.Instance.schoolInfo == null ? string.Empty : StickmenNetwork.Instance.schoolInfo.xmlFile;

        if (!string.IsNullOrEmpty(datFileName) && !string.IsNullOrEmpty(xmlFileName))
        {
            // Only the XML path is passed to Load; the dat name is only checked for presence.
            var fullPath = StickmenNetwork.GetLocalPath(xmlFileName);
            var objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();

            // All current sets are deactivated before the new one is created, so after this method
            // at most the newly loaded set is active.
            var oldSets = objectTracker.GetDataSets();
            foreach (var oldSet in oldSets)
            {
                objectTracker.DeactivateDataSet(oldSet);
            }
            objectTracker.Stop();
            var dataSet = objectTracker.CreateDataSet();
            // If loading fails, the tracker is still restarted, with no dataset active.
            if (dataSet.Load(fullPath, VuforiaUnity.StorageType.STORAGE_ABSOLUTE))
            {
                Debug.Log("Dataset loaded: " + fullPath);
                objectTracker.ActivateDataSet(dataSet);
            }
            else
            {
                Debug.LogWarning("Dataset failed to load: " + fullPath);
            }
            objectTracker.Start();
        }
    }

    void ConfigTrackable()
    {
        if (!m_IsTrackableConfigged) //只能配置一次
        {
            // Every behaviour is matched against every scan item by name; behaviours with no
            // matching item are left untouched.
            var behaviours = TrackerManager.Instance.GetStateManager().GetTrackableBehaviours();
            var items = StickmenNetwork.Instance.scanInfo.items;
            foreach (var trackable in behaviours)
            {
                foreach (var item in items)
                {
                    if (trackable.TrackableName == item.arName)
                    {
                        //添加视频
                        trackable.gameObject.name = trackable.TrackableName;
                        trackable.gameObject.AddComponent<SendMessageTrackableEventHandler>();
                        trackable.gameObject.AddComponent<TurnOffBehaviour>();

                        // The target object is moved to z = -100 before the video prefab is
                        // attached.
                        trackable.transform.position = new Vector3(0f, 0f, -100f);
                        // Passing false keeps the prefab's own local position, rotation and scale
                        // under the target.
                        var videoBehav = GameObject.Instantiate(m_ARVideoPrefab, trackable.transform, false);
                        var videoNameBehav = videoBehav.GetComponent<VideoNameBehaviour>();
                        videoNameBehav.videoUrl = item.videoFile;
                        videoNameBehav.thumbUrl = item.thumb;
                        videoNameBehav.scanThumbUrl = item.scanThumb;

                        //视频的加载颜色 FF6418 20
                        videoNameBehav.videoColor = item.videoColor;

                        //视频的颜色 FF6418
                        videoNameBehav.videoColorOpen = item.videoColorOpen;

                        //视频的播放模式,0为螺旋方块，1为悬浮仪式
                        videoNameBehav.playingModel = item.playingModel;

                        //视频的播放方式, 0为缩小，1为最大化
                        videoNameBehav.playingStyle = item.playingStyle;

                        //视频的弹幕是否有背景显示，0为无，1为有
                        videoNameBehav.bulletShow = item.bulletShow;
                    }
                }
                m_IsTrackableConfigged = true;
            }

        }
    }
}
