/*
 * Runs the app through whole user tasks: logging in, registering, scanning cards, watching and
 * steering their videos, sending barrages, browsing cached videos and logging out. Each test
 * starts from the fresh login scene, server and data folder that TestBase builds. It drives the UI
 * through text commands, moves simulated time on with Run or Until, then reads component state,
 * files in the data folder, the engine log or the network singleton. Timed asserts usually bracket
 * a threshold from both sides, checking that something has not happened yet and then that it has
 * happened a little later.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Vuforia;
using Xunit;

using State = VideoPlayerHelper.MediaState;

/// <summary>One test a job, driven the way a person uses the app.</summary>
public class JobTests : TestBase
{
    [Fact]
    public void GoodLoginShowsTheSchoolSplashAndLoadsTheScanScene()
    {
        // The controller exposes its splash animator and default sprite, so the test can tell a
        // downloaded splash from the built-in one.
        var login = Get<StickmenLoginController>("StickmenLoginController");
        var splash = Get<Image>("Splash");
        Login("student");
        Assert.Equal("SplashScreenFadeIn", login.m_SpalshAnimator.currentState);
        // A resource fetched as res/splash.png is cached under its bare file name in the data
        // folder.
        Assert.True(File.Exists(Path.Combine(data, "splash.png")));
        Assert.NotSame(login.m_DefaultSplash, splash.sprite);
        // A 1080 by 1920 texture fills the rectangle exactly, so its size delta equals the texture
        // size.
        Assert.Equal((1080, 1920), (splash.sprite.texture.width, splash.sprite.texture.height));
        Assert.Equal(new Vector2(1080, 1920), splash.rectTransform.sizeDelta);
    }

    [Fact]
    public void SavedLoginLogsInByItselfOnTheNextStart()
    {
        Login("student");
        // Restart keeps the data folder, so the saved name and agreement come back and the app
        // reaches StudentMain with no click.
        Restart();
        Assert.Equal("student", Get<InputField>("UserName").text);
        Assert.True(Get<Toggle>("UserPermission").isOn);
        Assert.True(Until(() => EngineHost.activeScene == "StudentMain"));
    }

    [Fact]
    public void AgreementIsKeptAcrossRuns()
    {
        Do("toggle UserPermission on");
        Restart();
        // Only the toggle was set, with no login, and its state alone survives the restart.
        Assert.True(Get<Toggle>("UserPermission").isOn);
    }

    [Fact]
    public void RegisterListsTheSchoolsAndTheNewAccountLogsIn()
    {
        Do("click RegisterButton");
        var schools = Get<Dropdown>("Schools");
        // The school list comes from the server, so the test waits for options before reading
        // them.
        Assert.True(Until(() => schools.options.Count > 0));
        Assert.Equal(new[] { "魔幻板指导手册", "星光小学" }, schools.options.Select(o => o.text));
        // The first school is preselected, and the last assert shows it is the school the new
        // account gets.
        Assert.Equal("魔幻板指导手册", schools.captionText.text);
        Do("type RegUserName newbie", "type RegPassword abc", "type RegConfirmPassword abc", "toggle RegistPermission on", "click RegisterConfirm");
        Assert.True(Until(() => EngineHost.activeScene == "StudentMain"));
        Assert.Equal("魔幻板指导手册", StickmenNetwork.Instance.loginResult.school);
    }

    [Fact]
    public void ScanSceneLogsTheScanAndPutsEachItemsVideoOnItsTarget()
    {
        Login("teacher");
        // Loading the scan data takes some frames; after 0.2 s the scan event and the dataset log
        // line are both present.
        Run(0.2f);
        // Exactly one analytics event is logged, keyed AR_Scan, with S_12 stored under that same
        // key.
        var scan = Assert.Single(TalkingDataGA.events);
        Assert.Equal(("AR_Scan", "S_12"), (scan.Key, scan.Value["AR_Scan"]));
        Assert.Contains(EngineHost.log, l => l.StartsWith("Dataset loaded: "));
        // Each expected line joins url, thumbnail, scan thumbnail, colour, colour flag, playing
        // model, playing style and bullet flag with spaces; the portrait card has no colour, hence
        // the double space.
        foreach (var (target, expected) in new[] {
            ("card_landscape", "res/video_landscape.mp4 res/thumb_landscape.png res/scan_thumb_landscape.png #FF6418 True 0 0 True"),
            ("card_portrait", "res/video_portrait.mp4 res/thumb_portrait.png res/scan_thumb_portrait.png  False 1 1 False") })
        {
            // Targets named in the scan data get the trackable event handler; RuleTests checks
            // that a target without a scan item does not.
            Assert.NotNull(Target(target).GetComponent<SendMessageTrackableEventHandler>());
            var v = Video(target);
            Assert.Equal(expected, $"{v.url} {v.thumb} {v.scan_thumb} {v.m_videoColor} {v.m_videoColorOpen} {v.m_playingModel} {v.m_playingStyle} {v.m_BulletShow}");
        }
    }

    [Fact]
    public void ScanHintShowsAndSendingIsOffWhileNothingIsTracked()
    {
        Login("student");
        Run(0.2f);
        // With nothing tracked the hint shows and sending is disabled; tracking a card flips both.
        Assert.True(Active("ScanHint"));
        Assert.False(Get<Button>("SendBarrage").interactable);
        Do("track card_portrait");
        Run(0.1f);
        Assert.False(Active("ScanHint"));
        Assert.True(Get<Button>("SendBarrage").interactable);
    }

    [Fact]
    public void FoundTargetPlaysItsVideoAndLostKeepsItsPosition()
    {
        Login("student");
        Run(0.2f);
        Track("card_landscape");
        var video = Video("card_landscape");
        // The video is seen in READY before PLAYING, and by then the thumbnail and the video file
        // are both cached in the data folder.
        Assert.True(Until(() => video.currentState == State.READY));
        Assert.True(Until(() => video.currentState == State.PLAYING));
        Assert.True(File.Exists(Path.Combine(data, "thumb_landscape.png")));
        Assert.True(File.Exists(Path.Combine(data, "video_landscape.mp4")));
        Assert.NotNull(video.m_ThumbImage.sprite);
        var material = video.m_renderer.material;
        // The switch matches the item's colour flag True, and #FF6418 gives 255, 100 and 24 out of
        // 255, which is 1.00, 0.39 and 0.09.
        Assert.Equal(1f, material.GetFloat("_Switch"));
        var colour = material.GetColor("_Forground");
        Assert.Equal("1.00 0.39 0.09 1.00", $"{colour.r:F2} {colour.g:F2} {colour.b:F2} {colour.a:F2}");

        Run(0.5f);
        // Losing the target hides the video at once; after 0.5 s of play the kept position lies
        // between 0.5 and 1 s.
        Do("lose card_landscape");
        Assert.False(video.gameObject.activeInHierarchy);
        float kept = Position(video);
        Assert.InRange(kept, 0.5f, 1f);
        // A further second while lost must not move the position beyond the default tolerance of
        // 1e-4.
        Run(1);
        Near(kept, Position(video));
        // Finding the target again resumes from the kept position within 0.1 s.
        Do("track card_landscape");
        Assert.True(Until(() => video.currentState == State.PLAYING));
        Near(kept, Position(video), 0.1f);
    }

    [Fact]
    public void TapOnAnEndedVideoPlaysItAgainFromTheStart()
    {
        var video = PlayLandscape();
        // Until waits up to ten real seconds for the video to end.
        Assert.True(Until(() => video.currentState == State.REACHED_END));
        Do("tap Video");
        // After 0.6 s the video plays again, and a position of at most 0.3 s shows it started from
        // zero rather than from the end.
        Run(0.6f);
        Assert.Equal(State.PLAYING, video.currentState);
        Assert.InRange(Position(video), 0f, 0.3f);
    }

    [Fact]
    public void DoubleTapOpensTheCustomPlayerAndEscapeClosesIt()
    {
        var video = PlayLandscape();
        Run(0.5f);
        // Two taps in one call open the custom player, which takes over at the AR video's position
        // within 0.1 s and turns the screen to portrait.
        Do("tap Video", "tap Video");
        var player = Get<VideoPlayer>("CustomPlayer");
        Assert.True(Active("CustomPlayer"));
        Assert.True(player.isPlaying);
        Near(Position(video), (float)player.time, 0.1f);
        Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
        // Escape closes only the player: the logout confirmation stays hidden and auto-rotation
        // comes back.
        Do("key Escape");
        Assert.False(Active("CustomPlayer"));
        Assert.False(Active("QuitConfirmPage"));
        Assert.Equal(ScreenOrientation.AutoRotation, Screen.orientation);
    }

    [Fact]
    public void DisplayMethodButtonCyclesTheThreeMeshSizes()
    {
        var video = PlayLandscape();
        // Each expected scale is the size times 0.102, negated on x. The landscape item starts at
        // style 0, so the three clicks give styles 1, 2 and 0: 0.3556 by 0.2, then 0.3 by 0.2,
        // then 0.3 by 0.16875. After the first click that is -0.0363 on x and 0.0204 on z.
        const float f = 0.1f * 1.02f;
        foreach (var (x, z) in new[] { (0.2f / 360 * 640, 0.2f), (0.3f, 0.2f), (0.3f, 0.3f / 640 * 360) })
        {
            Do("click DisplayMethod");
            Near(-x * f, video.transform.localScale.x);
            Near(z * f, video.transform.localScale.z);
        }
    }

    [Fact]
    public void SentBarrageReachesTheServerAndCrossesTheArea()
    {
        PlayLandscape();
        // After sending, the input is emptied and the singleton's barrage list holds the single
        // item.
        Do("type BarrageInput hello", "click SendBarrage");
        Assert.True(Until(() => Get<InputField>("BarrageInput").text.Length == 0));
        Assert.Equal("hello", StickmenNetwork.Instance.barrageInfo.items.Single().text);
        Assert.Equal(L(Locs.L_BARRAGE_HINT_SUCCESS), Get<Text>("BarrageHint").text);
        // The barrage flies as a clone of the prefab, and a smaller x after another 0.2 s shows it
        // moving left.
        var area = Host.Find("BarrageArea").transform;
        Assert.True(Until(() => area.childCount > 0));
        var barrage = area.GetChild(0).GetComponent<Text>();
        Assert.Equal(("BarragePrefab(Clone)", "hello"), (barrage.name, barrage.text));
        float x = barrage.rectTransform.anchoredPosition.x;
        Run(0.2f);
        Assert.True(barrage.rectTransform.anchoredPosition.x < x);

        // The portrait card's video has bullet_show off: its barrage is sent but does not fly.
        Do("lose card_landscape");
        Track("card_portrait");
        Do("type BarrageInput quiet", "click SendBarrage");
        Assert.True(Until(() => StickmenNetwork.Instance.barrageInfo.items.Count == 2));
        Assert.Equal(L(Locs.L_BARRAGE_HINT_SUCCESS), Get<Text>("BarrageHint").text);
        // Even after 1.5 s the area has no child, while the hint still reports success.
        Run(1.5f);
        Assert.Equal(0, area.childCount);
    }

    [Fact]
    public void BarrageButtonClearsTheBarragesAndTheAreaDimsAfterItsTime()
    {
        PlayLandscape();
        // A barrage added straight to the singleton's list shows in the area without being sent.
        StickmenNetwork.Instance.barrageInfo.items.Add(new BarrageInfo.BarrageInfoItem { text = "hi" });
        var area = Host.Find("BarrageArea");
        Assert.True(Until(() => area.transform.childCount > 0));
        // The button empties the area at once and switches its sprite to BarrageOff.
        Do("click BarrageButton");
        Assert.Equal(0, area.transform.childCount);
        Assert.Equal("BarrageOff", Get<Image>("BarrageButton").sprite.name);
        var group = area.GetComponent<CanvasGroup>();
        // The area keeps full alpha through 4.9 s and is at half by 5.1 s, so it dims at about 5
        // s.
        Run(4.9f);
        Assert.Equal(1f, group.alpha);
        Run(0.2f);
        Assert.Equal(0.5f, group.alpha);
    }

    [Fact]
    public void BarrageHintHidesAfterItsDisplayTime()
    {
        PlayLandscape();
        // Sending with an empty input shows the not-null hint, which is still shown at 4.8 s and
        // gone by 5.1 s.
        Do("click SendBarrage");
        Assert.True(Active("BarrageHint"));
        Assert.Equal(L(Locs.L_BARRAGE_HINT_NOT_NULL), Get<Text>("BarrageHint").text);
        Run(4.8f);
        Assert.True(Active("BarrageHint"));
        Run(0.3f);
        Assert.False(Active("BarrageHint"));
    }

    [Fact]
    public void LocalPageListsTheCachedVideoPlaysItAndBackResumesTracking()
    {
        PlayLandscape();
        // The page fades in; because the landscape video is cached the no-video hint stays hidden,
        // and within 0.1 s the card reads as not found.
        Do("click LocalVideos");
        var page = Get<Animator>("LocalVideoPage");
        Assert.Equal("FadeIn", page.currentState);
        Assert.False(Active("NoVideoHint"));
        Run(0.1f);
        Assert.Equal(TrackableBehaviour.Status.NOT_FOUND, Target("card_landscape").CurrentStatus);
        // The cached item plays in the custom player from a file URL built with GetLocalPath.
        Do("click VideoItem(Clone)");
        var player = Get<VideoPlayer>("CustomPlayer");
        Assert.True(Active("CustomPlayer") && player.isPlaying);
        Assert.Equal("file://" + StickmenNetwork.GetLocalPath("res/video_landscape.mp4"), player.url);
        // Escape closes only the player and the page stays faded in; 0.6 s after Back the card is
        // tracked again.
        Do("key Escape");
        Assert.False(Active("CustomPlayer"));
        Assert.Equal("FadeIn", page.currentState);
        Do("click Back");
        Assert.Equal("FadeOut", page.currentState);
        Run(0.6f);
        Assert.Equal(TrackableBehaviour.Status.TRACKED, Target("card_landscape").CurrentStatus);
    }

    [Fact]
    public void LocalPageWithoutVideosShowsTheHintAndEscapeResumesTracking()
    {
        Login("student");
        Run(0.2f);
        // The card is tracked while the page is open, but stays not found until the page is left.
        Do("click LocalVideos", "track card_landscape");
        // No video has been played yet, so the list is empty and the hint shows.
        Assert.True(Active("NoVideoHint"));
        Assert.Equal(0, Get<UIPanelVideoList>("VideoList").videoCount);
        Run(0.6f);
        Assert.Equal(TrackableBehaviour.Status.NOT_FOUND, Target("card_landscape").CurrentStatus);
        // A frame as long as two fixed steps handles the press once.
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame(0.04f);
        Assert.Equal("FadeOut", Get<Animator>("LocalVideoPage").currentState);
        Assert.False(Active("QuitConfirmPage"));
        Run(0.6f);
        Assert.Equal(TrackableBehaviour.Status.TRACKED, Target("card_landscape").CurrentStatus);
    }

    [Fact]
    public void GetVideosFromWebOpensTheServersCheckUrl()
    {
        Login("student");
        Do("click LocalVideos", "click GetVideosFromWeb");
        // The expected URL is ios_check_url from data/server.json beside the test assembly; opened
        // URLs show in the engine log with an Application.OpenURL prefix.
        var json = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "server.json")));
        Assert.Contains("Application.OpenURL: " + json.RootElement.GetProperty("ios_check_url").GetString(), EngineHost.log);
    }

    [Fact]
    public void LogoutAsksFirstAndConfirmReturnsToLoginWithoutTheSavedLogin()
    {
        Login("student");
        // The Logout button and Escape both open the confirmation, and Cancel closes it.
        Do("click Logout");
        Assert.True(Active("QuitConfirmPage"));
        Do("click CancelLogout");
        Assert.False(Active("QuitConfirmPage"));
        Do("key Escape");
        Assert.True(Active("QuitConfirmPage"));
        // A frame shorter than the fixed step still sees the press.
        Do("click CancelLogout");
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame(0.01f);
        Assert.True(Active("QuitConfirmPage"));
        // Confirming returns to Login; a frame later the saved login is gone and the name field is
        // empty.
        Do("click ConfirmLogout");
        Assert.True(Until(() => EngineHost.activeScene == "Login"));
        Run(0.1f);
        Assert.Null(StickmenNetwork.Instance.cookieCache);
        Assert.Equal(string.Empty, Get<InputField>("UserName").text);
    }

    [Fact]
    public void PauseReleasesThePlayerAndResumeGoesOnFromItsPosition()
    {
        var video = PlayLandscape();
        Run(0.5f);
        // Pausing releases the player, so the helper state and the player status both read
        // NOT_READY, while the position can still be read.
        Do("pause");
        Assert.Equal(State.NOT_READY, video.currentState);
        Assert.Equal(State.NOT_READY, video.videoPlayer.GetStatus());
        float kept = Position(video);
        // Resuming plays within 0.1 s of where the pause left off.
        Do("resume");
        Assert.True(Until(() => video.currentState == State.PLAYING));
        Near(kept, Position(video), 0.1f);
    }

    [Fact]
    public void NetworkVideoSpaceDownloadsPlaysThenPausesAndPlays()
    {
        // The NetworkVideo scene is loaded on its own, with no login.
        Do("scene NetworkVideo");
        var player = Get<VideoPlayer>("NetworkVideo");
        // The first Space caches the landscape video in the data folder and plays the local file;
        // later presses toggle pause and play.
        Do("key Space");
        Assert.True(Until(() => player.isPlaying));
        Assert.Equal("file://" + StickmenNetwork.GetLocalPath("res/video_landscape.mp4"), player.url);
        Do("key Space");
        Assert.False(player.isPlaying);
        Do("key Space");
        Assert.True(player.isPlaying);
        // A tap's finger stays down for several frames and toggles once.
        Do("tap NetworkVideo");
        Run(0.2f);
        Assert.False(player.isPlaying);
    }
}
