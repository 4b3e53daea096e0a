// The scenes, built in code with the objects each script's fields need and wired as the scene
// files would be: buttons to the controllers' handlers, toggles and the dropdown to theirs.
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Vuforia;

public static class Scenes
{
    /// <summary>
    /// These names are what `SceneManager.LoadScene` and the "scene NAME" command accept; "Login"
    /// is the scene `Program` loads first.
    /// </summary>
    public static void Register()
    {
        EngineHost.RegisterScene("Login", BuildLogin);
        EngineHost.RegisterScene("StudentMain", BuildStudentMain);
        EngineHost.RegisterScene("NetworkVideo", BuildNetworkVideo);
    }

    /// <summary>A UI object under the parent; components are added once it is in place.</summary>
    static GameObject Ui(string name, Transform parent, params Type[] components)
    {
        // The `RectTransform` is part of the object from creation. `SetParent` with `false` keeps
        // the local layout, and a null parent makes a root object.
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        foreach (var type in components)
            go.AddComponent(type);
        return go;
    }

    static T Ui<T>(string name, Transform parent) where T : Component
    {
        // Returns the component of type T that was just added.
        return (T)Ui(name, parent, typeof(T)).GetComponent(typeof(T));
    }

    static Button Button(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
    {
        var button = Ui<Button>(name, parent);
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>Blank placeholder art of the given size.</summary>
    static Sprite Sprite(string name, int width, int height)
    {
        // Blank texture of the requested size, with the pivot at its centre.
        var sprite = UnityEngine.Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    static Transform Canvas(out CanvasScaler scaler)
    {
        var canvas = Ui("Canvas", null, typeof(CanvasScaler));
        scaler = canvas.GetComponent<CanvasScaler>();
        // The canvas is as large as the reference resolution, so sizes and positions printed by
        // `show` are in these 1080 × 1920 units.
        scaler.referenceResolution = new Vector2(1080, 1920);
        ((RectTransform)canvas.transform).sizeDelta = scaler.referenceResolution;
        return canvas.transform;
    }

    static void BuildLogin()
    {
        // Gives the login scene its network object; when a kept one already exists, the new one
        // removes itself in `Awake`.
        new GameObject("StickmenNetwork", typeof(StickmenNetwork));
        var canvas = Canvas(out var scaler);
        // The controller's fields are set right after `AddComponent`, in the same build call, so
        // they are in place before any frame runs.
        var login = new GameObject("StickmenLoginController").AddComponent<StickmenLoginController>();
        login.m_CanvasScaler = scaler;
        login.m_SpalshAnimator = canvas.gameObject.AddComponent<Animator>();
        login.m_InputFieldUserName = Ui<InputField>("UserName", canvas);
        login.m_InputFieldPassword = Ui<InputField>("Password", canvas);
        login.m_ToggleUserPermission = Ui<Toggle>("UserPermission", canvas);
        login.m_ToggleUserPermission.onValueChanged.AddListener(login.OnToggleUserPermission);
        Button("LoginButton", canvas, login.OnLogin);
        Button("RegisterButton", canvas, login.OnShowRegisterScreen);
        login.m_TextHint = Ui<Text>("Hint", canvas);
        login.m_SplashScreen = (RectTransform)Ui("Splash", canvas, typeof(Image)).transform;
        login.m_DefaultSplash = Sprite("DefaultSplash", 1080, 1920);

        // The register widgets hang under this object, so `show` lists them indented below it.
        var register = Ui("RegisterScreen", canvas).transform;
        login.m_IFRegisterUserName = Ui<InputField>("RegUserName", register);
        login.m_IFRegisterPassword = Ui<InputField>("RegPassword", register);
        login.m_IFRegisterConfirmPassword = Ui<InputField>("RegConfirmPassword", register);
        login.m_DropdownSchools = Ui<Dropdown>("Schools", register);
        // The dropdown's caption is its own child text, so the chosen option appears under the
        // dropdown in `show`.
        login.m_DropdownSchools.captionText = Ui<Text>("SchoolsCaption", login.m_DropdownSchools.transform);
        login.m_DropdownSchools.onValueChanged.AddListener(login.OnSchoolChanged);
        login.m_ToggleRegistPermission = Ui<Toggle>("RegistPermission", register);
        login.m_ToggleRegistPermission.onValueChanged.AddListener(login.OnToggleRegistPermission);
        login.m_TextRegisterHint = Ui<Text>("RegHint", register);
        Button("RegisterConfirm", register, login.OnRegisterPressed);
        Button("RegisterBack", register, login.OnHideRegisterScreen);
    }

    static void BuildStudentMain()
    {
        // Gives the AR scene its camera object carrying the Vuforia behaviour.
        new GameObject("ARCamera", typeof(VuforiaBehaviour));
        var canvas = Canvas(out _);
        var game = new GameObject("StickmenGameController").AddComponent<StickmenGameController>();
        game.m_FullScreenBlack = (RectTransform)Ui("FullScreenBlack", canvas, typeof(Image)).transform;
        game.m_ScanPage = (RectTransform)Ui("ScanPage", canvas).transform;
        var scan = game.m_ScanPage.transform;
        game.m_HintText = Ui<Text>("ScanHint", scan);
        game.m_HintText.text = "请将摄像头对准图片";
        game.m_BarrageEnabledSprite = Sprite("BarrageOn", 64, 64);
        game.m_BarrageDisabledSprite = Sprite("BarrageOff", 64, 64);
        game.m_BarrageBtn = Button("BarrageButton", scan, game.OnToogleBarrage);
        // The barrage button starts out showing the `BarrageOn` sprite.
        game.m_BarrageBtn.gameObject.AddComponent<Image>().sprite = game.m_BarrageEnabledSprite;
        game.m_SendBarrageInputField = Ui<InputField>("BarrageInput", scan);
        game.m_SendBarrageBtn = Button("SendBarrage", scan, game.OnSendBarrage);
        game.m_BarrageCanvas = Ui<CanvasGroup>("BarrageArea", scan);
        ((RectTransform)game.m_BarrageCanvas.transform).sizeDelta = new Vector2(1080, 600);
        game.m_BarrageHint = Ui<UITextAutoHide>("BarrageHint", scan);
        // Hidden until a barrage hint is shown.
        game.m_BarrageHint.gameObject.SetActive(false);
        // This button and `GetVideosFromWeb` below both call `ObtainImageFromWeb`.
        game.m_ObtainImageBtn = (RectTransform)Button("ObtainImage", scan, game.ObtainImageFromWeb).transform;
        Button("LocalVideos", scan, game.OnSwitchToLocalVideoPage);
        Button("Logout", scan, game.OnLogout);

        game.m_LocalVideoPage = (RectTransform)Ui("LocalVideoPage", canvas, typeof(Animator)).transform;
        var local = game.m_LocalVideoPage.transform;
        Button("Back", local, game.OnSwitchToScanPage);
        game.m_NoVideoHint = (RectTransform)Ui<Text>("NoVideoHint", local).transform;
        game.m_NoVideoHint.GetComponent<Text>().text = "还没有视频";
        Button("GetVideosFromWeb", game.m_NoVideoHint, game.ObtainImageFromWeb);
        game.m_VideoList = Ui<UIPanelVideoList>("VideoList", local);
        game.m_VideoList.m_Content = (RectTransform)Ui("VideoListContent", game.m_VideoList.transform).transform;
        // The list item prefab is a root object with no parent. It holds a thumbnail child and its
        // own `Button`, which the video list instantiates under `m_Content`.
        var item = Ui("VideoItem", null);
        EngineHost.MakePrefab(item);
        Ui<Image>("VideoItemThumb", item.transform);
        item.AddComponent<Button>();
        game.m_VideoList.m_ItemPrefab = item;

        game.m_QuitConfirmPage = (RectTransform)Ui("QuitConfirmPage", canvas).transform;
        Button("ConfirmLogout", game.m_QuitConfirmPage, game.OnConfirmLogout);
        Button("CancelLogout", game.m_QuitConfirmPage, game.OnCancelLogout);
        // The logout confirmation starts hidden.
        game.m_QuitConfirmPage.gameObject.SetActive(false);

        // Adding the component enables it, so its `OnEnable` turns on autorotation as soon as this
        // scene is built.
        game.m_OrientationControl = new GameObject("DisplayOrientation").AddComponent<DisplayOrientation>();
        var player = Ui("CustomPlayer", canvas);
        // The player object is deactivated before its components are added, so they start on an
        // inactive object.
        player.SetActive(false);
        game.m_CustomPlayer = player.AddComponent<UnityVideoPlayerManager>();
        game.m_CustomPlayer.m_VideoPlayer = player.AddComponent<VideoPlayer>();
        game.m_CustomPlayer.m_VideoRect = (RectTransform)Ui("CustomPlayerVideo", player.transform, typeof(Image)).transform;
        // The video list and the controller share one fullscreen player.
        game.m_VideoList.m_Player = game.m_CustomPlayer;

        var barrage = Ui("BarragePrefab", null);
        EngineHost.MakePrefab(barrage);
        barrage.AddComponent<Text>();
        ((RectTransform)barrage.transform).sizeDelta = new Vector2(300, 60);
        game.m_BarragePrefab = barrage;
        game.m_ARVideoPrefab = BuildARVideoPrefab();
    }

    /// <summary>Inactive root with the name and barrage scripts; below it the video quad with its
    /// thumbnail, icon, hint and the display-method button.</summary>
    static GameObject BuildARVideoPrefab()
    {
        var root = new GameObject("ARVideo");
        EngineHost.MakePrefab(root);
        // The prefab is inactive, so each copy stays hidden until it is switched on.
        root.SetActive(false);
        root.AddComponent<VideoNameBehaviour>();
        var barrage = root.AddComponent<BarrageBehaviour>();
        var quad = new GameObject("Video");
        quad.transform.SetParent(root.transform);
        quad.AddComponent<Renderer>();
        var video = quad.AddComponent<NetworkVideoPlaybackBehaviour>();
        // Links the video to the `BarrageBehaviour` on the root of the same prefab.
        video.m_BarrageBehaviour = barrage;
        video.m_AutoPlay = true;
        video.m_FillImage = true;
        video.m_PlayTexture = Sprite("Play", 64, 64);
        video.m_BusyTexture = Sprite("Busy", 64, 64);
        video.m_ErrorTexture = Sprite("Error", 64, 64);
        // The renderer added to the quad a few steps above.
        video.m_renderer = quad.GetComponent<Renderer>();
        video.m_HintText = Ui<Text>("VideoHint", quad.transform);
        video.m_IconPlane = Ui<Image>("VideoIcon", quad.transform);
        video.m_ThumbImage = Ui<Image>("VideoThumb", quad.transform);
        video.m_ThumbImage.rectTransform.sizeDelta = new Vector2(100, 100);
        // The button sits under the quad and toggles how the video is displayed.
        Button("DisplayMethod", quad.transform, video.SwitchVideoDisplayMethod);
        return root;
    }

    /// <summary>A player for one of the server's videos.</summary>
    static void BuildNetworkVideo()
    {
        // This scene carries its own network object as well; when one is kept from an earlier
        // scene, this copy removes itself.
        new GameObject("StickmenNetwork", typeof(StickmenNetwork));
        var go = new GameObject("NetworkVideo");
        go.AddComponent<VideoPlayer>();
        // A relative path, which the player resolves itself.
        go.AddComponent<NetworkVideoPlayer>().m_FilePath = "res/video_landscape.mp4";
    }
}
