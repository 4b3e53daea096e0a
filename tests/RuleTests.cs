/*
 * Checks the rules the user tasks rest on: parsers that refuse bad JSON without changing their
 * target, login and register checks with their hints and order, the cached-file path of downloads,
 * splash and thumbnail sizing, and which targets get a video. Tests use TestBase's per-test server
 * and data folder, and some stop that server to reach the failure paths.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules and error paths the jobs rest on.</summary>
public class RuleTests : TestBase
{
    [Theory]
    [InlineData("")]
    [InlineData("{\"items\":[]}")]
    public void ScanInfoWithoutArrayIsRefusedAndLeftAsItWas(string json)
    {
        // The item added before parsing shows that a refused parse leaves the list alone; an
        // object with an empty items array is refused like an empty string.
        var info = new ScanInfo();
        info.items.Add(new ScanInfo.ScanInfoItem { arName = "kept" });
        Assert.False(ScanInfoUtils.ParseFromJsonString(json, ref info));
        Assert.True(info.isError);
        Assert.Equal("kept", info.items.Single().arName);
    }

    [Fact]
    public void EmptySchoolInfoIsRefusedAndLeftAsItWas()
    {
        var info = new SchoolInfo { name = "kept" };
        Assert.False(SchoolInfoUtils.ParseFromJsonString("", ref info));
        Assert.True(info.isError);
        Assert.Equal("kept", info.name);
    }

    [Theory]
    [InlineData("student", "123456", false, false, Locs.L_LOGIN_HINT_USER_PERMISSION, true)]
    [InlineData("", "123456", true, false, Locs.L_LOGIN_HINT_ENTER_USERNAME, false)]
    [InlineData("student", "", true, false, Locs.L_LOGIN_HINT_ENTER_PASSWORD, false)]
    [InlineData("student", "wrong", true, false, Locs.L_LOGIN_HINT_ERROR_CHECK, false)]
    [InlineData("student", "123456", true, true, Locs.L_LOGIN_HINT_SERVER_NA, true)]
    [InlineData("visitor", "123456", true, false, Locs.L_LOGIN_HINT_SCHOOL_ERROR, true)]
    public void RefusedLoginShowsWhyAndStays(string user, string password, bool agree, bool serverDown, Locs hint, bool savedLoginKept)
    {
        // A saved login is written before each attempt, and the last column says whether the
        // refusal keeps it. Missing agreement, a stopped server and an unknown school keep it,
        // while a missing name, a missing password or a wrong password drop it.
        PlayerPrefs.SetString(GlobalSettings.COOKIE_DATA_KEY, "{\"user_name\":\"student\",\"password\":\"123456\"}");
        if (serverDown)
            server.Dispose();
        Do("type UserName " + user, "type Password " + password, "toggle UserPermission " + (agree ? "on" : "off"), "click LoginButton");
        var text = Get<Text>("Hint");
        Assert.True(Until(() => text.text == L(hint)));
        // Four more seconds show that the refusal does not move on to another scene.
        Run(4);
        Assert.Equal("Login", EngineHost.activeScene);
        Assert.Equal(savedLoginKept, StickmenNetwork.Instance.cookieCache != null);
    }

    [Fact]
    public void RegisterChecksItsFieldsInOrder()
    {
        var hint = Get<Text>("RegHint");
        void Expect(Locs key)
        {
            Do("click RegisterConfirm");
            Assert.Equal(L(key), hint.text);
        }
        Expect(Locs.L_LOGIN_HINT_ENTER_USERNAME);
        Do("type RegUserName student");
        Expect(Locs.L_LOGIN_HINT_ENTER_PASSWORD);
        Do("type RegPassword 123456", "type RegConfirmPassword 654321");
        Expect(Locs.L_LOGIN_HINT_PASSWORD_NOT_SAME);
        Do("type RegConfirmPassword 123456");
        // Before the school list has loaded, a fully filled form is still refused for lack of a
        // school.
        Expect(Locs.L_REGIST_SCHOOL_NA);

        // Opening the register page loads the schools; the retyped form then reaches the agreement
        // check and, once agreed, the answer that the name already exists.
        Do("click RegisterButton");
        Assert.True(Until(() => Get<Dropdown>("Schools").options.Count > 0));
        Do("type RegUserName student", "type RegPassword 123456", "type RegConfirmPassword 123456");
        Expect(Locs.L_LOGIN_HINT_USER_PERMISSION);
        Do("toggle RegistPermission on", "click RegisterConfirm");
        Assert.True(Until(() => hint.text == L(Locs.L_REGIST_USERNAME_EXISTS)));
        Assert.Equal("Login", EngineHost.activeScene);
    }

    [Fact]
    public void DownloadResourceReadsACachedFileInsteadOfTheServer()
    {
        // A file already cached under the resource's bare name is returned while the server is
        // stopped, through the download callback with ok set and the local path.
        File.WriteAllText(Path.Combine(data, "splash.png"), "cached");
        server.Dispose();
        string text = null, local = null;
        StickmenNetwork.Instance.DownloadResource("res/splash.png", (ok, path, www) => { text = ok ? www.text : "failed"; local = path; });
        Assert.True(Until(() => text != null));
        Assert.Equal("cached", text);
        Assert.Equal(Path.Combine(data, "splash.png"), local);
    }

    [Theory]
    [InlineData(2000, 1000, 3840, 1920)]
    [InlineData(500, 2000, 1080, 4320)]
    public void SplashCoversTheCanvasKeepingItsRatio(int width, int height, float expectedWidth, float expectedHeight)
    {
        var login = Get<StickmenLoginController>("StickmenLoginController");
        var rect = (RectTransform)new GameObject("Rect", typeof(RectTransform)).transform;
        // The sizing method is non-public, so it is called through reflection on a fresh
        // RectTransform.
        typeof(StickmenLoginController).GetMethod("SplashSpriteSizeAdapter", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(login, new object[] { new Texture2D(width, height), rect, login.m_CanvasScaler });
        // The larger of 1080/width and 1920/height scales both sides to cover the canvas: 2000 by
        // 1000 gives 1.92 and so 3840 by 1920, while 500 by 2000 gives 2.16 and so 1080 by 4320.
        Near(expectedWidth, rect.sizeDelta.x, 0.1f);
        Near(expectedHeight, rect.sizeDelta.y, 0.1f);
    }

    /// <summary>Thumbnail sizes in UI units; the mesh is a thousandth of them, mirrored on x.</summary>
    [Theory]
    [InlineData("card_landscape", 0, 30.6f, 17.2125f)]
    [InlineData("card_landscape", 1, 36.2667f, 20.4f)]
    [InlineData("card_landscape", 2, 30.6f, 20.4f)]
    [InlineData("card_portrait", 1, 68f, 120.8889f)]
    public void PlayingStyleSizesThumbnailAndMesh(string target, int style, float width, float height)
    {
        Login("student");
        // The style is changed in the loaded scan data before the target is tracked.
        StickmenNetwork.Instance.scanInfo.items.Single(i => i.arName == target).playingStyle = style;
        Run(0.2f);
        Track(target);
        var video = Video(target);
        Assert.True(Until(() => video.currentState == VideoPlayerHelper.MediaState.PLAYING));
        // Each width and height follow a 360 to 640 ratio, as in 20.4 / 360 × 640 = 36.2667 and
        // 30.6 × 360 / 640 = 17.2125; portrait style 1 gives 68 by 120.8889 the same way.
        Near(width, video.m_ThumbImage.rectTransform.sizeDelta.x, 0.01f);
        Near(height, video.m_ThumbImage.rectTransform.sizeDelta.y, 0.01f);
        Near(-width / 1000, video.transform.localScale.x);
        Near(height / 1000, video.transform.localScale.z);
    }

    [Fact]
    public void OnlyTargetsWithAScanItemGetAVideo()
    {
        Login("student");
        // With the portrait item removed before the targets are set up, the portrait card gets
        // neither the handler nor any child object.
        StickmenNetwork.Instance.scanInfo.items.RemoveAll(i => i.arName == "card_portrait");
        Run(0.5f);
        Assert.NotNull(Video("card_landscape"));
        var other = Target("card_portrait");
        Assert.Null(other.GetComponent<SendMessageTrackableEventHandler>());
        Assert.Equal(0, other.transform.childCount);
    }
}
