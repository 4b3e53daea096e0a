/*
 * Plays a downloaded video on a mesh attached to a Vuforia image target, with a UI thumbnail
 * covering it until playback starts. OnEnable asks StickmenNetwork for the thumbnail, a second
 * thumbnail and the video; the video callback creates the VideoPlayerHelper and sets
 * mDownloadFinished. OnRenderObject then runs the coroutine chain InitVideoPlayer, LoadVideo,
 * PrepareVideo once, and afterwards polls the player on each render, passing state changes to
 * HandleStateChange. HandleStateChange updates the icon, the hint text and whether Vuforia is
 * enabled. Disabling or pausing the app releases the native player and saves the position, so the
 * same chain rebuilds it and seeks back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

public class NetworkVideoPlaybackBehaviour : MonoBehaviour
{
    /// <summary>
    /// Remote address of the video and the key StickmenNetwork.GetLocalPath maps to a cached file.
    /// Whether that file exists decides local-read mode and whether a double tap can open full
    /// screen.
    /// </summary>
    public string m_Url;                             
    /// <summary>
    /// Address of the first thumbnail. Its texture size also sets mVideoWidth and mVideoHeight,
    /// which every fill-mode size calculation uses.
    /// </summary>
    public string m_Thumb;                           
    /// <summary>
    /// Address of a second thumbnail, requested right after the first. When it arrives it replaces
    /// the sprite but leaves mVideoWidth and mVideoHeight unchanged.
    /// </summary>
    private string m_ScanThumb;                      
    /// <summary>
    /// Icon sprites chosen by HandleStateChange. Play is used for ready, paused, stopped and ended,
    /// busy for not ready and full screen, and error for ERROR.
    /// </summary>
    public Sprite m_PlayTexture;                     
    public Sprite m_BusyTexture;                     
    public Sprite m_ErrorTexture;                    
    /// <summary>
    /// When set, Update starts playback as soon as the player can play on texture and the state is
    /// READY, PAUSED or STOPPED.
    /// </summary>
    public bool m_AutoPlay = false;                  
    /// <summary>
    /// Selects fill sizing. When set and an image target exists, the thumbnail and mesh are sized
    /// to the target according to m_playingStyle; otherwise they keep the media's own aspect ratio.
    /// </summary>
    public bool m_FillImage = false;                 
    /// <summary>
    /// Shows download progress and error messages; hidden whenever the video is read from disk.
    /// </summary>
    public Text m_HintText;                          
    /// <summary>
    /// Icon image whose active flag is driven by mIconPlaneActive through CheckIconPlaneVisibility.
    /// </summary>
    public Image m_IconPlane;                        
    /// <summary>
    /// Covers the mesh until half a second after Update starts playback, and is shown again by
    /// OnDisable.
    /// </summary>
    public Image m_ThumbImage;                       
    /// <summary>
    /// Multiplier on every fill-mode size. The default 1.02 makes the picture 2% larger than the
    /// computed fit, so a 100-unit width becomes 102.
    /// </summary>
    public float m_FillImageExt = 1.02f;             

    /// <summary>
    /// Renderer whose material receives the cut-out switch and colour in VideoColorCutOut. It is
    /// separate from mVideoMeshRenderer, which Start looks up.
    /// </summary>
    public Renderer m_renderer;                      
    /// <summary>
    /// Colour string parsed by ColorUtility.TryParseHtmlString, used only when m_videoColorOpen is
    /// set.
    /// </summary>
    public string m_videoColor;                      
    public bool m_videoColorOpen;                    
    /// <summary>
    /// Written by TryParseHtmlString through its out parameter and then pushed to both materials on
    /// success.
    /// </summary>
    public Color m_CutOutColor = new Color(1, 1, 1); 
    /// <summary>
    /// 0 turns replay after the end off; any other value lets Update restart from 0 when autoplay
    /// sees REACHED_END.
    /// </summary>
    public int m_playingModel = 0;                   
    /// <summary>
    /// Fill-mode layout. 0 fits the whole picture inside the target. 1, or any value other than 0
    /// and 2, fills the target and lets the picture overrun one side. 2 stretches it to the
    /// target's exact size.
    /// </summary>
    public int m_playingStyle = 0;                   

    public bool m_BulletShow;                        
    /// <summary>
    /// Restarted on every single tap through OnClick.
    /// </summary>
    public BarrageBehaviour m_BarrageBehaviour;      

    /// <summary>
    /// Set in OnEnable from m_playingModel; it lets autoplay restart a video that reached its end.
    /// </summary>
    public bool videoEnableReplay = false;           

    /// <summary>
    /// Null until the video download succeeds, and again after OnDestroy.
    /// </summary>
    public VideoPlayerHelper videoPlayer
    {
        get { return mVideoPlayer; }
    }

    /// <summary>
    /// The last state passed through HandleStateChange; callers write it only after that call
    /// returns.
    /// </summary>
    public VideoPlayerHelper.MediaState currentState
    {
        get { return mCurrentState; }
    }

    /// <summary>
    /// Passed to Load in LoadVideo, so it must be set before that coroutine runs to take effect.
    /// </summary>
    public VideoPlayerHelper.MediaType mediaType
    {
        get { return mMediaType; }
        set { mMediaType = value; }
    }

    public bool autoPlay
    {
        get { return m_AutoPlay; }
    }

    public string url
    {
        get { return m_Url; }
        set { m_Url = value; }
    }

    public string thumb
    {
        get { return m_Thumb; }
        set { m_Thumb = value; }
    }

    public string scan_thumb
    {
        get { return m_ScanThumb; }
        set { m_ScanThumb = value; }
    }

    /// <summary>
    /// Runs on every enable, not only the first. The WWW fields keep downloads from being started
    /// twice, and the player is rebuilt through mDownloadFinished.
    /// </summary>
    private void OnEnable()
    {
        // Local-read mode means a cached file exists at the local path for m_Url, so no progress
        // percentage is shown.
        if (!string.IsNullOrEmpty(m_Url))
        {
            string localPath = StickmenNetwork.GetLocalPath(m_Url);
            mIsReadFromLocal = System.IO.File.Exists(localPath);
        }
        // With no URL the object goes straight to ERROR. No download starts, mDownloadFinished
        // stays false, and OnRenderObject never initialises a player.
        if ((m_Url == null) || (m_Url.Length == 0))
        {
            Debug.Log("Please set a video url");
            // Each state change goes through HandleStateChange first and then into mCurrentState;
            // HandleStateChange relies on that order.
            HandleStateChange(VideoPlayerHelper.MediaState.ERROR);
            mCurrentState = VideoPlayerHelper.MediaState.ERROR;
        }
        else
        {
            // Thumbnail requests are made only once per component. The second thumbnail request is
            // nested here, so it too starts only on the first enable.
            if (mThumbWww == null)
            {
                mThumbWww = StickmenNetwork.Instance.DownloadResource(m_Thumb, (bool bSuccess, string path, WWW www) =>
                {
                    // On success with a texture, the sprite is built from the whole texture with
                    // its pivot at the bottom-left corner (Vector2.zero).
                    if (bSuccess)
                    {
                        if (www.texture != null)
                        {
                            Texture2D tex = www.texture;
                            Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
                            RectTransform thumbRect = m_ThumbImage.transform as RectTransform;
                            m_ThumbImage.sprite = sprite;
                            // The thumbnail's pixel size stands in for the video's aspect ratio
                            // here and in PrepareVideo; until this line runs, both values are 0.
                            mVideoWidth = tex.width;
                            mVideoHeight = tex.height;
                            Debug.Log("赋值" + tex.width.ToString() + "," + tex.height.ToString());
                            // mImageTarget is assigned in Start. A callback that runs before Start
                            // has run takes the non-fill branch below.
                            if (m_FillImage && mImageTarget != null)
                            {
                                // Portrait targets are normalised to height 1, so a 0.6 by 0.8
                                // target becomes 0.75 by 1. Landscape or square sizes are kept as
                                // returned.
                                Vector2 imgTargetSize = mImageTarget.GetSize();
                                if (imgTargetSize.x < imgTargetSize.y)  
                                {
                                    imgTargetSize = new Vector2(imgTargetSize.x / imgTargetSize.y, 1);
                                }
                                // Each size is the fitted size in target units, times 100, times
                                // m_FillImageExt. Take a target of (1, 0.75), a 1920x1080
                                // thumbnail (ratio 1.78 > 1.33) and 1.02. Style 0 gives (102,
                                // 57.375), fitted inside. Style 1 gives (136, 76.5): height
                                // filled, width overrunning. Style 2 gives (102, 76.5), stretched.
                                switch (m_playingStyle)
                                {
                                    case 0:
                                        if(mVideoWidth / mVideoHeight > imgTargetSize.x / imgTargetSize.y)
                                        {
                                            thumbRect.sizeDelta = new Vector2((imgTargetSize.x * 100) * m_FillImageExt, imgTargetSize.x / mVideoWidth * mVideoHeight * 100 * m_FillImageExt);
                                        }
                                        else if (mVideoWidth / mVideoHeight< imgTargetSize.x / imgTargetSize.y)
                                        {
                                            thumbRect.sizeDelta = new Vector2((imgTargetSize.y / mVideoHeight) * mVideoWidth * 100 * m_FillImageExt, (imgTargetSize.y * 100)* m_FillImageExt);
                                        }
                                        else if (mVideoWidth / mVideoHeight == imgTargetSize.x / imgTargetSize.y)
                                        {
                                            thumbRect.sizeDelta = new Vector2(imgTargetSize.x * 100 * m_FillImageExt, imgTargetSize.y * 100 * m_FillImageExt);
                                        }
                                        break;
                                    case 1:
                                        if (mVideoWidth / mVideoHeight > imgTargetSize.x / imgTargetSize.y)
                                        {
                                            thumbRect.sizeDelta = new Vector2((imgTargetSize.y / mVideoHeight) * mVideoWidth * 100 * m_FillImageExt, imgTargetSize.y * 100 * m_FillImageExt);
                                            Debug.Log(((mVideoWidth / mVideoHeight).ToString()) + "," + ((imgTargetSize.x / imgTargetSize.y).ToString()));
                                        }
                                        else if (mVideoWidth / mVideoHeight < imgTargetSize.x / imgTargetSize.y)
                                        {
                                            thumbRect.sizeDelta = new Vector2(imgTargetSize.x * 100 * m_FillImageExt, imgTargetSize.x / mVideoWidth * mVideoHeight * 100 * m_FillImageExt);
                                            Debug.Log(((mVideoWidth / mVideoHeight).ToString()) + "," + ((imgTargetSize.x / imgTargetSize.y).ToString()));
                                        }
                                        else if (mVideoWidth / mVideoHeight == imgTargetSize.x / imgTargetSize.y)
                                        {
                                            thumbRect.sizeDelta = new Vector2(imgTargetSize.x * 100 * m_FillImageExt, imgTargetSize.y * 100 * m_FillImageExt);
                                        }
                                        break;
                                    case 2:
                                        thumbRect.sizeDelta = new Vector2(imgTargetSize.x * 100 * m_FillImageExt, imgTargetSize.y * 100 * m_FillImageExt);
                                        break;
                                    // Any style other than 0, 1 or 2 uses the same formulas as
                                    // style 1.
                                    default:
                                        if (mVideoWidth / mVideoHeight > imgTargetSize.x / imgTargetSize.y)
                                        {
                                            thumbRect.sizeDelta = new Vector2((imgTargetSize.y / mVideoHeight) * mVideoWidth * 100 * m_FillImageExt, imgTargetSize.y * 100 * m_FillImageExt);
                                            Debug.Log(((mVideoWidth / mVideoHeight).ToString()) + "," + ((imgTargetSize.x / imgTargetSize.y).ToString()));
                                        }
                                        else if (mVideoWidth / mVideoHeight < imgTargetSize.x / imgTargetSize.y)
                                        {
                                            thumbRect.sizeDelta = new Vector2(imgTargetSize.x * 100 * m_FillImageExt, imgTargetSize.x / mVideoWidth * mVideoHeight * 100 * m_FillImageExt);
                                            Debug.Log(((mVideoWidth / mVideoHeight).ToString()) + "," + ((imgTargetSize.x / imgTargetSize.y).ToString()));
                                        }
                                        else if (mVideoWidth / mVideoHeight == imgTargetSize.x / imgTargetSize.y)
                                        {
                                            thumbRect.sizeDelta = new Vector2(imgTargetSize.x * 100 * m_FillImageExt, imgTargetSize.y * 100 * m_FillImageExt);
                                        }
                                        break;
                                }
                            }
                            else
                            {
                                // Without fill, the current width is kept and the height follows
                                // the texture's aspect ratio: width 200 with a 640x480 texture
                                // gives a height of 150.
                                thumbRect.sizeDelta = new Vector2(thumbRect.sizeDelta.x, thumbRect.sizeDelta.x * tex.height / tex.width);
                            }
                            // The thumbnail becomes visible only once a texture has loaded; a
                            // failed download leaves it as it was.
                            m_ThumbImage.gameObject.SetActive(true);    
                        }
                    }
                }); 

                // The second thumbnail uses the same sizing but keeps mVideoWidth and mVideoHeight
                // from the first. If it arrives first, those are still 0, so every ratio is NaN
                // and every comparison is false. In that case only style 2 or the non-fill branch
                // sets a size.
                if (mThumbScanWww == null)
                {
                    mThumbScanWww = StickmenNetwork.Instance.DownloadResource(m_ScanThumb, (bool bSuccess, string path, WWW www) =>
                    {
                        if (bSuccess)
                        {
                            if (www.texture != null)
                            {
                                Texture2D tex = www.texture;
                                Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
                                RectTransform thumbRect = m_ThumbImage.transform as RectTransform;
                                m_ThumbImage.sprite = sprite;
                                if (m_FillImage && mImageTarget != null)
                                {
                                    Vector2 imgTargetSize = mImageTarget.GetSize();
                                    if (imgTargetSize.x < imgTargetSize.y)  
                                    {
                                        imgTargetSize = new Vector2(imgTargetSize.x / imgTargetSize.y, 1);
                                    }
                                    switch (m_playingStyle)
                                    {
                                        case 0:
                                            if (mVideoWidth / mVideoHeight > imgTargetSize.x / imgTargetSize.y)
                                            {
                                                thumbRect.sizeDelta = new Vector2((imgTargetSize.x * 100) * m_FillImageExt, imgTargetSize.x / mVideoWidth * mVideoHeight * 100 * m_FillImageExt);
                                            }
                                            else if (mVideoWidth / mVideoHeight < imgTargetSize.x / imgTargetSize.y)
                                            {
                                                thumbRect.sizeDelta = new Vector2((imgTargetSize.y / mVideoHeight) * mVideoWidth * 100 * m_FillImageExt, (imgTargetSize.y * 100) * m_FillImageExt);
                                            }
                                            else if (mVideoWidth / mVideoHeight == imgTargetSize.x / imgTargetSize.y)
                                            {
                                                thumbRect.sizeDelta = new Vector2(imgTargetSize.x * 100 * m_FillImageExt, imgTargetSize.y * 100 * m_FillImageExt);
                                            }
                                            break;
                                        case 1:
                                            if (mVideoWidth / mVideoHeight > imgTargetSize.x / imgTargetSize.y)
                                            {
                                                thumbRect.sizeDelta = new Vector2((imgTargetSize.y / mVideoHeight) * mVideoWidth * 100 * m_FillImageExt, imgTargetSize.y * 100 * m_FillImageExt);
                                                Debug.Log(((mVideoWidth / mVideoHeight).ToString()) + "," + ((imgTargetSize.x / imgTargetSize.y).ToString()));
                                            }
                                            else if (mVideoWidth / mVideoHeight < imgTargetSize.x / imgTargetSize.y)
                                            {
                                                thumbRect.sizeDelta = new Vector2(imgTargetSize.x * 100 * m_FillImageExt, imgTargetSize.x / mVideoWidth * mVideoHeight * 100 * m_FillImageExt);
                                                Debug.Log(((mVideoWidth / mVideoHeight).ToString()) + "," + ((imgTargetSize.x / imgTargetSize.y).ToString()));
                                            }
                                            else if (mVideoWidth / mVideoHeight == imgTargetSize.x / imgTargetSize.y)
                                            {
                                                thumbRect.sizeDelta = new Vector2(imgTargetSize.x * 100 * m_FillImageExt, imgTargetSize.y * 100 * m_FillImageExt);
                                            }
                                            break;
                                        case 2:
                                            thumbRect.sizeDelta = new Vector2(imgTargetSize.x * 100 * m_FillImageExt, imgTargetSize.y * 100 * m_FillImageExt);
                                            break;
                                        default:
                                            if (mVideoWidth / mVideoHeight > imgTargetSize.x / imgTargetSize.y)
                                            {
                                                thumbRect.sizeDelta = new Vector2((imgTargetSize.y / mVideoHeight) * mVideoWidth * 100 * m_FillImageExt, imgTargetSize.y * 100 * m_FillImageExt);
                                                Debug.Log(((mVideoWidth / mVideoHeight).ToString()) + "," + ((imgTargetSize.x / imgTargetSize.y).ToString()));
                                            }
                                            else if (mVideoWidth / mVideoHeight < imgTargetSize.x / imgTargetSize.y)
                                            {
                                                thumbRect.sizeDelta = new Vector2(imgTargetSize.x * 100 * m_FillImageExt, imgTargetSize.x / mVideoWidth * mVideoHeight * 100 * m_FillImageExt);
                                                Debug.Log(((mVideoWidth / mVideoHeight).ToString()) + "," + ((imgTargetSize.x / imgTargetSize.y).ToString()));
                                            }
                                            else if (mVideoWidth / mVideoHeight == imgTargetSize.x / imgTargetSize.y)
                                            {
                                                thumbRect.sizeDelta = new Vector2(imgTargetSize.x * 100 * m_FillImageExt, imgTargetSize.y * 100 * m_FillImageExt);
                                            }
                                            break;
                                    }
                                }
                                else
                                {
                                    thumbRect.sizeDelta = new Vector2(thumbRect.sizeDelta.x, thumbRect.sizeDelta.x * tex.height / tex.width);
                                }
                                m_ThumbImage.gameObject.SetActive(true);     
                            }
                        }
                    }); 
                }      
            }
            // The video request is made only once; later enables reuse the existing request.
            if (mVideoWww == null)
            {
                HandleStateChange(VideoPlayerHelper.MediaState.NOT_READY);
                mCurrentState = VideoPlayerHelper.MediaState.NOT_READY;
                string localPath = StickmenNetwork.GetLocalPath(m_Url);
                mIsReadFromLocal = System.IO.File.Exists(localPath);
                if (mIsReadFromLocal)
                {
                    // Reading from disk shows no progress text at all.
                    m_HintText.text = string.Empty;
                    m_HintText.enabled = false;
                }

                // On success, the player is created only once. The delivered path is converted
                // with GlobalVideoPlayerHelper.GetRealLocalPath and stored in mLocalPath for
                // LoadVideo. The thumbnail address is then registered against the video URL.
                mVideoWww = StickmenNetwork.Instance.DownloadResource(m_Url, (bool bSuccess, string path, WWW www) =>
                {
                    if (bSuccess)
                    {
                        if (mVideoPlayer == null)
                        {
                            mVideoPlayer = new VideoPlayerHelper();
                            path = GlobalVideoPlayerHelper.GetRealLocalPath(path);
                            mVideoPlayer.SetFilename(path);
                            mLocalPath = path;
                            StickmenNetwork.Instance.AddVideoThumbCache(m_Url, m_Thumb);
                        }

                        // OnRenderObject waits for this flag before starting the init coroutines.
                        // It is never cleared, so later rebuilds start right away.
                        mDownloadFinished = true;
                    }
                    else
                    {
                        // A failed download leaves mVideoPlayer null, so OnDestroy and OnDisable
                        // skip the player teardown.
                        HandleStateChange(VideoPlayerHelper.MediaState.ERROR);
                        mCurrentState = VideoPlayerHelper.MediaState.ERROR;
                    }
                });
            }
            else
            {
                // On a later enable, the earlier request is reused. If it has completed, it is
                // flagged finished so OnRenderObject rebuilds the player that OnDisable released;
                // otherwise its callback sets the flag.
                if (mVideoWww.isDone)
                    mDownloadFinished = true;
            }
        }
        // Cut-out settings are applied on every enable, whether or not a URL is set.
        VideoColorCutOut(m_videoColor);
        if (m_playingModel == 0)
        {
            videoEnableReplay = false;
        }else
        {
            videoEnableReplay = true;
        }
        // Forces x negative while keeping its magnitude, so the mesh is mirrored horizontally.
        // PrepareVideo and SwitchVideoDisplayMethod likewise write a negative x on every
        // assignment.
        this.transform.localScale = new Vector3(-1 * Mathf.Abs(this.transform.localScale.x), this.transform.localScale.y, this.transform.localScale.z);
    }

    /// <summary>
    /// Tears down the native player but keeps mVideoPlayer and the downloads, so re-enabling reuses
    /// them. The position is saved for PrepareVideo to seek back to, and the init flags are cleared
    /// so OnRenderObject runs the chain again. The thumbnail is shown to cover the mesh.
    /// </summary>
    private void OnDisable()
    {
        if (videoPlayer != null)
        {
            mVideoPlayer.OnPause();

            mSeekPosition = mVideoPlayer.GetCurrentPosition();

            mVideoPlayer.Deinit();

            mIsInited = false;
            mInitInProgess = false;

            HandleStateChange(VideoPlayerHelper.MediaState.NOT_READY);
            mCurrentState = VideoPlayerHelper.MediaState.NOT_READY;

            m_ThumbImage.gameObject.SetActive(true); 
        }

        // Barrages are cleared on every disable, even when no player exists.
        BarrageBehaviour.DestroyAllBarrages();
    }

    /// <summary>
    /// Unity runs Start after the first OnEnable, so mImageTarget and mVideoMeshRenderer are still
    /// null during that first OnEnable.
    /// </summary>
    private void Start()
    {
        // Looks up the game controller by object name; OnDoubleClick uses its custom player.
        m_GameController = GameObject.Find("StickmenGameController").GetComponent<StickmenGameController>();
        // The image target is taken from the grandparent. Without one, mImageTarget stays null and
        // all fill sizing in OnEnable and PrepareVideo is skipped.
        if (this.transform.parent.parent != null)
        {
            mImageTarget = this.transform.parent.parent.GetComponent<ImageTargetBehaviour>();  
        }
        mVideoMeshRenderer = GetComponent<Renderer>();
        // The display cycle in SwitchVideoDisplayMethod starts from the configured style.
        mVideoPlayMethod = m_playingStyle;
    }

    private void Update()
    {
        // While the video is still downloading, the hint shows a percentage. Progress 0.456 shows
        // 45%, because the int cast truncates.
        if (mVideoWww != null && mCurrentState == VideoPlayerHelper.MediaState.NOT_READY)
        {
            if (mIsReadFromLocal)
            {
                m_HintText.text = string.Empty;
                m_HintText.enabled = false;
            }else
            {
                int progress = (int)((mVideoWww.progress) * 100);
                m_HintText.text = Localization.Instance.L(Locs.L_VIDEO_PREPARING) + progress + "%";
            }
        }
        if (m_AutoPlay && (videoPlayer != null) && videoPlayer.IsPlayableOnTexture())
        {
            if ((mCurrentState == VideoPlayerHelper.MediaState.READY) || (mCurrentState == VideoPlayerHelper.MediaState.PAUSED) || (mCurrentState == VideoPlayerHelper.MediaState.STOPPED))
            {
                // Resumes from the current position. The thumbnail is hidden half a second later
                // through DelayToHideThumbImage.
                videoPlayer.Play(false, videoPlayer.GetCurrentPosition());
                Invoke("DelayToHideThumbImage", 0.5f);
            }else if (videoEnableReplay && (mCurrentState == VideoPlayerHelper.MediaState.REACHED_END))
            {
                // With replay allowed, a finished video restarts from 0.
                videoPlayer.Play(false, 0);
                Invoke("DelayToHideThumbImage", 0.5f);
            }
        }
        // Tap detection. The first press starts this timer; if no second press arrives within
        // mMouseDownTime, it counts as a single tap and OnClick runs. A second press in time is
        // handled in OnMouseDown as a double tap.
        if (mIsMouseDown)
        {
            mMouseDownCounter += Time.deltaTime;
            if (mMouseDownCounter >= mMouseDownTime)
            {
                OnClick();
                mIsMouseDown = false;
            }
        }
    }

    /// <summary>
    /// Invoked by name from Update, half a second after playback is requested.
    /// </summary>
    void DelayToHideThumbImage()
    {
        m_ThumbImage.gameObject.SetActive(false);
    }
    /// <summary>
    /// Drives initialisation and state polling from the render loop. Unity calls OnRenderObject
    /// after each camera renders, so it can run several times per frame.
    /// </summary>
    private void OnRenderObject()
    {
        
        {
            // Applies mIconPlaneActive on every call, before the download check.
            CheckIconPlaneVisibility();

            if (mDownloadFinished)
            {
                // Starts the init chain only once. mInitInProgess stays set until PrepareVideo
                // completes, and an init or load failure leaves it set, so repeated renders never
                // restart the chain.
                if (!mIsInited)
                {
                    if (!mInitInProgess)
                    {
                        mInitInProgess = true;
                        StartCoroutine(InitVideoPlayer());
                    }
                    return;
                }
                else
                {

                    // When playing on texture, UpdateVideoData is called on each render to get the
                    // state; otherwise GetStatus is polled.
                    if (isPlayableOnTexture)
                    {
                        VideoPlayerHelper.MediaState newStatus = mVideoPlayer.UpdateVideoData();

                        if (newStatus == VideoPlayerHelper.MediaState.PLAYING ||
                            newStatus == VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN)
                        {
                            // GL.InvalidateState makes Unity discard its cached graphics state
                            // while the video is playing.
                            GL.InvalidateState();
                        }

                        // Only real changes reach HandleStateChange, so icon and hint updates
                        // happen once per transition.
                        if (newStatus != mCurrentState)
                        {
                            HandleStateChange(newStatus);
                            mCurrentState = newStatus;
                        }
                    }
                    else
                    {
                        VideoPlayerHelper.MediaState newStatus = mVideoPlayer.GetStatus();

                        if (newStatus == VideoPlayerHelper.MediaState.PLAYING ||
                            newStatus == VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN)
                        {
                            GL.InvalidateState();
                        }

                        if (newStatus != mCurrentState)
                        {
                            HandleStateChange(newStatus);
                            mCurrentState = newStatus;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Window for the second press of a double tap, in seconds.
    /// </summary>
    float mMouseDownTime = 0.5f;

    /// <summary>
    /// The first press arms the timer in Update. A second press before it expires triggers
    /// OnDoubleClick and disarms the timer, so OnClick does not also fire.
    /// </summary>
    void OnMouseDown()
    {
        if (!mIsMouseDown)
        {
            mIsMouseDown = true;
            mMouseDownCounter = 0;
        }else
        {
            OnDoubleClick();
            mIsMouseDown = false;
        }
    }

    /// <summary>
    /// First step of the init chain: initialise the native player for the renderer API Vuforia
    /// reports, wait to the end of the frame, then load. On failure the state becomes ERROR with an
    /// unsupported hint, and mInitInProgess stays set so OnRenderObject does not retry.
    /// </summary>
    IEnumerator InitVideoPlayer()
    {
        VuforiaRenderer.RendererAPI api = VuforiaRenderer.Instance.GetRendererAPI();

        if (mVideoPlayer.Init(api))
        {
            yield return new WaitForEndOfFrame();

            StartCoroutine(LoadVideo());
        }
        else
        {
            Debug.Log("Could not initialize video player");
            HandleStateChange(VideoPlayerHelper.MediaState.ERROR);
            mCurrentState = VideoPlayerHelper.MediaState.ERROR;

            m_HintText.text = Localization.Instance.L(Locs.L_VIDEO_EDIT_NOT_SUPPORT);
        }
    }

    /// <summary>
    /// Loads the file the download callback stored, passed through
    /// StickmenGameController.GetRealLocalPath, with the configured mMediaType. sLoadingLocked is
    /// static, so every instance shares it; it is set for the load and cleared on both outcomes.
    /// </summary>
    IEnumerator LoadVideo()
    {
        sLoadingLocked = true;
        string path = StickmenGameController.GetRealLocalPath(mLocalPath);

        if (mVideoPlayer.Load(path, mMediaType, false, 0.0f))
        {
            yield return new WaitForEndOfFrame();
            sLoadingLocked = false;

            StartCoroutine(PrepareVideo());
        }
        else
        {
            sLoadingLocked = false;

            Debug.Log("Could not load video '" + mLocalPath + "' for media type " + mMediaType);
            HandleStateChange(VideoPlayerHelper.MediaState.ERROR);
            mCurrentState = VideoPlayerHelper.MediaState.ERROR;
        }
    }

    /// <summary>
    /// Last step of the chain: wait for the player to leave NOT_READY, then create the texture,
    /// hand it to the player, size the mesh and mark the player initialised.
    /// </summary>
    IEnumerator PrepareVideo()
    {
        VideoPlayerHelper.MediaState state = mVideoPlayer.GetStatus();

        if (state == VideoPlayerHelper.MediaState.ERROR)
        {
            Debug.Log("Cannot prepare video, as the player is in error state.");
            HandleStateChange(VideoPlayerHelper.MediaState.ERROR);
            mCurrentState = VideoPlayerHelper.MediaState.ERROR;
            // mInitInProgess stays set, as on the other failure paths, so init is not retried.
            yield break;
        }
        else
        {
            // Polls once per frame. A player that stays NOT_READY keeps this coroutine, and
            // mInitInProgess, alive.
            while (mVideoPlayer.GetStatus() == VideoPlayerHelper.MediaState.NOT_READY)
            {
                yield return new WaitForEndOfFrame();
            }

            Debug.Log("VideoPlayer ready.");
            // GL_30 rendering selects the zero-sized RGB565 texture in InitVideoTexture; other
            // APIs get a BGRA32 texture of the video's size.
            bool isOpenGLRendering = (VuforiaRenderer.Instance.GetRendererAPI() == VuforiaRenderer.RendererAPI.GL_30);

            InitVideoTexture(isOpenGLRendering);

            isPlayableOnTexture = mVideoPlayer.IsPlayableOnTexture();

            if (isPlayableOnTexture)
            {
                // The native player receives the texture's native pointer. HandleStateChange binds
                // the same texture to the material on PLAYING or PAUSED.
                mVideoPlayer.SetVideoTexturePtr(mVideoTexture.GetNativeTexturePtr());

                // The player's own size is used only by the non-fill branch below.
                int width = mVideoPlayer.GetVideoWidth();
                int height = mVideoPlayer.GetVideoHeight();

                // Fill sizing uses the first thumbnail's mVideoWidth and mVideoHeight. x is the
                // negated width, y stays 0.1, z carries the height, each times 0.1 times
                // m_FillImageExt. A (1, 0.75) target, a 1920x1080 thumbnail and 1.02 give (-0.102,
                // 0.1, 0.057375) for style 0. With no thumbnail loaded, only style 2 sets a scale.
                if (m_FillImage && mImageTarget != null)
                {
                    Vector2 imgTargetSize = mImageTarget.GetSize();
                    // The same portrait normalisation as the thumbnail sizing, so mesh and
                    // thumbnail match.
                    if(imgTargetSize.x < imgTargetSize.y)   
                    {
                        imgTargetSize = new Vector2(imgTargetSize.x / imgTargetSize.y, 1);
                    }
                    switch (m_playingStyle)
                    {
                        case 0:
                            if (mVideoWidth / mVideoHeight > imgTargetSize.x / imgTargetSize.y)
                            {
                                this.transform.localScale = new Vector3(-imgTargetSize.x * 0.1f * m_FillImageExt, 0.1f, (imgTargetSize.x / mVideoWidth * mVideoHeight) * 0.1f * m_FillImageExt);
                            }
                            else if (mVideoWidth / mVideoHeight < imgTargetSize.x / imgTargetSize.y)
                            {
                                this.transform.localScale = new Vector3(-(imgTargetSize.y / mVideoHeight) * mVideoWidth * 0.1f * m_FillImageExt, 0.1f, imgTargetSize.y * 0.1f * m_FillImageExt);
                            }
                            else if (mVideoWidth / mVideoHeight == imgTargetSize.x / imgTargetSize.y)
                            {
                                this.transform.localScale = new Vector3(-imgTargetSize.x * 0.1f * m_FillImageExt, 0.1f, imgTargetSize.y * 0.1f * m_FillImageExt);
                            }
                            break;
                        case 1:
                            if (mVideoWidth / mVideoHeight > imgTargetSize.x / imgTargetSize.y)
                            {
                                this.transform.localScale = new Vector3(-(imgTargetSize.y / mVideoHeight) * mVideoWidth * 0.1f * m_FillImageExt, 0.1f, imgTargetSize.y * 0.1f * m_FillImageExt);
                                Debug.Log(((mVideoWidth / mVideoHeight).ToString()) + "," + ((imgTargetSize.x / imgTargetSize.y).ToString()));
                            }
                            else if (mVideoWidth / mVideoHeight < imgTargetSize.x / imgTargetSize.y)
                            {
                                this.transform.localScale = new Vector3(-imgTargetSize.x * 0.1f * m_FillImageExt, 0.1f, (imgTargetSize.x / mVideoWidth *mVideoHeight) * 0.1f * m_FillImageExt);
                                Debug.Log(((mVideoWidth / mVideoHeight).ToString()) + "," + ((imgTargetSize.x / imgTargetSize.y).ToString()));
                            }
                            else if (mVideoWidth / mVideoHeight == imgTargetSize.x / imgTargetSize.y)
                            {
                                this.transform.localScale = new Vector3(-imgTargetSize.x * 0.1f * m_FillImageExt, 0.1f, imgTargetSize.y * 0.1f * m_FillImageExt);
                            }
                            break;
                        case 2:
                            this.transform.localScale = new Vector3(-imgTargetSize.x * 0.1f * m_FillImageExt, 0.1f, imgTargetSize.y * 0.1f * m_FillImageExt);
                            break;
                        default:
                            if (mVideoWidth / mVideoHeight > imgTargetSize.x / imgTargetSize.y)
                            {
                                this.transform.localScale = new Vector3(-(imgTargetSize.y / mVideoHeight) * mVideoWidth * 0.1f * m_FillImageExt, 0.1f, imgTargetSize.y * 0.1f * m_FillImageExt);
                                Debug.Log(((mVideoWidth / mVideoHeight).ToString()) + "," + ((imgTargetSize.x / imgTargetSize.y).ToString()));
                            }
                            else if (mVideoWidth / mVideoHeight < imgTargetSize.x / imgTargetSize.y)
                            {
                                this.transform.localScale = new Vector3(-imgTargetSize.x * 0.1f * m_FillImageExt, 0.1f, (imgTargetSize.x / mVideoWidth * mVideoHeight) * 0.1f * m_FillImageExt);
                                Debug.Log(((mVideoWidth / mVideoHeight).ToString()) + "," + ((imgTargetSize.x / imgTargetSize.y).ToString()));
                            }
                            else if (mVideoWidth / mVideoHeight == imgTargetSize.x / imgTargetSize.y)
                            {
                                this.transform.localScale = new Vector3(-imgTargetSize.x * 0.1f * m_FillImageExt, 0.1f, imgTargetSize.y * 0.1f * m_FillImageExt);
                            }
                            break;
                    }
                }
                else if (width > 0 && height > 0)
                {

                    // Non-fill sizing: width 0.1 and height 0.1 times height over width, so a
                    // 640x480 video gives (-0.1, 0.1, 0.075). A zero reported size keeps the scale
                    // set in OnEnable.
                    float ratio = (float)height / width;
                    this.transform.localScale = new Vector3(-0.1f, 0.1f, 0.1f * ratio);
                }

                // The mesh is enabled only on the on-texture path.
                mVideoMeshRenderer.enabled = true;
                // Restores a position saved by OnDisable or OnApplicationPause; 0 means start from
                // the beginning.
                if (mSeekPosition > 0)
                {
                    mVideoPlayer.SeekTo(mSeekPosition);
                }
            }
            else
            { 
                // Without on-texture playback no texture is bound; the player's current status is
                // reported directly.
                state = mVideoPlayer.GetStatus();
                HandleStateChange(state);
                mCurrentState = state;
            }
            // Set on both the texture and non-texture paths, so OnRenderObject begins polling.
            mIsInited = true;
        }
        mInitInProgess = false;

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// On pause, does the same teardown as OnDisable, except the thumbnail is not re-shown. On
    /// resume nothing happens here; OnRenderObject rebuilds the player because mDownloadFinished is
    /// still set. A pause before initialisation has finished only records the flag.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        mAppPaused = pause;

        if (!mIsInited)
            return;

        if (pause && mVideoPlayer != null)
        {
            mVideoPlayer.OnPause();

            mSeekPosition = mVideoPlayer.GetCurrentPosition();

            mVideoPlayer.Deinit();

            mIsInited = false;
            mInitInProgess = false;

            HandleStateChange(VideoPlayerHelper.MediaState.NOT_READY);
            mCurrentState = VideoPlayerHelper.MediaState.NOT_READY;
        }
    }

    /// <summary>
    /// mVideoPlayer is null when the download never succeeded; otherwise the player is released.
    /// The video texture goes with it.
    /// </summary>
    private void OnDestroy()
    {
        if (mVideoPlayer != null)
        {
            mVideoPlayer.Deinit();
            mVideoPlayer = null;
        }
        if (mVideoTexture != null)
            Destroy(mVideoTexture);
    }

    /// <summary>
    /// Changes only the sprite, not mIconPlaneActive, so the icon's visibility is unaffected.
    /// </summary>
    public void ShowBusyIcon()
    {
        if (m_IconPlane != null)
            m_IconPlane.sprite = m_BusyTexture;
    }

    public void ShowPlayIcon()
    {
        if (m_IconPlane != null)
            m_IconPlane.sprite = m_PlayTexture;
    }

    // 单击视频, 播放
    public void OnClick()
    {
        // Only a finished or stopped video restarts from 0; a tap in any other state just restarts
        // the barrage.
        if ((mCurrentState == VideoPlayerHelper.MediaState.REACHED_END) || (mCurrentState == VideoPlayerHelper.MediaState.STOPPED))
        {
            videoPlayer.Play(false, 0);
        }

        m_BarrageBehaviour.RestartBarrage();
    }

    /// <summary>
    /// Chooses the full-screen path in OnDoubleClick: true uses the game controller's custom
    /// player, false uses GlobalVideoPlayerHelper.
    /// </summary>
    static bool USE_CUSTOM_VIDEO_PLAYER = true;

    // 双击视频, 全屏播放
    public void OnDoubleClick()
    {
        // Full screen needs the cached file, so a double tap before the download has finished does
        // nothing.
        string localPath = StickmenNetwork.GetLocalPath(m_Url);
        if (System.IO.File.Exists(localPath))
        {
            if (USE_CUSTOM_VIDEO_PLAYER)
            {
                // The aspect ratio comes from the thumbnail sprite's texture; 1920x1080 gives
                // 1.78.
                float thumbWidth = m_ThumbImage.sprite.texture.width;
                float thumbHeight = m_ThumbImage.sprite.texture.height;
                float aspectRatio = thumbWidth / thumbHeight;

                ScreenOrientation orientation = Screen.orientation;
                // Any orientation other than the two landscape ones, including upside-down
                // portrait, is passed as Portrait.
                if (orientation != ScreenOrientation.LandscapeLeft && orientation != ScreenOrientation.LandscapeRight)
                    orientation = ScreenOrientation.Portrait;

                // The position as a fraction of the length: 30 of 120 gives 0.25.
                // forceAnchorToPlayPosition receives it after doPlayVideo starts playback.
                float currentTime = mVideoPlayer.GetCurrentPosition() / mVideoPlayer.GetLength();
                m_GameController.m_CustomPlayer.doPlayVideo(localPath, orientation, aspectRatio, true, true);
                m_GameController.m_CustomPlayer.forceAnchorToPlayPosition(currentTime);
            }else
            {
                ScreenOrientation orientation = ScreenOrientation.Portrait;
                // This path picks Landscape only for a thumbnail wider than it is tall; a missing
                // sprite or texture keeps Portrait.
                if (m_ThumbImage.sprite != null && m_ThumbImage.sprite.texture != null && m_ThumbImage.sprite.texture.width > m_ThumbImage.sprite.texture.height)
                {
                    orientation = ScreenOrientation.Landscape;
                }
                GlobalVideoPlayerHelper.RequestPlayFullScreenVideo(localPath, orientation);
            }
        }
    }

    /// <summary>
    /// Builds the Texture2D handed to the native player: a zero-sized RGB565 texture under GL_30,
    /// otherwise a BGRA32 texture of the video's pixel size. Both use bilinear filtering and
    /// clamped edges.
    /// </summary>
    private void InitVideoTexture(bool isOpenGLRendering)
    {
        int width = mVideoPlayer.GetVideoWidth();
        int height = mVideoPlayer.GetVideoHeight();

        Debug.Log("InitVideoTexture with size: " + width + " x " + height);

        // A rebuilt player gets a new texture; the previous one is released.
        if (mVideoTexture != null)
            Destroy(mVideoTexture);
        mVideoTexture =
            ((isOpenGLRendering) ?
             new Texture2D(0, 0, TextureFormat.RGB565, false) :
             new Texture2D(width, height, TextureFormat.BGRA32, false));

        mVideoTexture.filterMode = FilterMode.Bilinear;
        mVideoTexture.wrapMode = TextureWrapMode.Clamp;
    }


    /// <summary>
    /// Maps a player state to the icon sprite, the icon visibility, the hint text and Vuforia's
    /// enabled flag. It reads mCurrentState as the previous state, which is why every caller
    /// assigns the new state only afterwards.
    /// </summary>
    private void HandleStateChange(VideoPlayerHelper.MediaState newState)
    {
        // Reading Renderer.material gives this renderer its own material instance. mVideoTexture
        // is null until PrepareVideo has created it.
        if (newState == VideoPlayerHelper.MediaState.PLAYING ||
            newState == VideoPlayerHelper.MediaState.PAUSED)
        {
            Material material = GetComponent<Renderer>().material;
            material.mainTexture = mVideoTexture;
            material.mainTextureScale = new Vector2(1, 1);
        }

        switch (newState)
        {
            case VideoPlayerHelper.MediaState.REACHED_END:
            case VideoPlayerHelper.MediaState.PAUSED:
            case VideoPlayerHelper.MediaState.STOPPED:
            case VideoPlayerHelper.MediaState.READY:
                // Ready-like states show the play icon and hide the hint.
                if (m_IconPlane != null)
                    m_IconPlane.sprite = m_PlayTexture;
                mIconPlaneActive = true;
                m_HintText.text = string.Empty;
                m_HintText.enabled = false;

                break;

            // NOT_READY and full screen show the busy icon. The hint is shown, with whatever text
            // Update last set, unless the file is read from disk.
            case VideoPlayerHelper.MediaState.NOT_READY:
            case VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN:
                if (m_IconPlane != null)
                    m_IconPlane.sprite = m_BusyTexture;
                mIconPlaneActive = true;
                if (mIsReadFromLocal)
                {
                    m_HintText.text = string.Empty;
                    m_HintText.enabled = false;
                }else
                {
                    m_HintText.enabled = true;
                }

                break;

            // Errors show the error icon and the localised error text.
            case VideoPlayerHelper.MediaState.ERROR:
                if (m_IconPlane != null)
                    m_IconPlane.sprite = m_ErrorTexture;
                mIconPlaneActive = true;
                m_HintText.enabled = true;
                m_HintText.text = Localization.Instance.L(Locs.L_VIDEO_ERROR);

                break;

            // PLAYING and any other state hide the icon and leave the hint as it is.
            default:
                mIconPlaneActive = false;
                break;
        }

        // Vuforia is turned off while full screen plays and back on at the first state after it.
        // That check needs mCurrentState to still hold the old state.
        if (newState == VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN)
        {
            VuforiaBehaviour.Instance.enabled = false;
        }
        else if (mCurrentState == VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN)
        {
            VuforiaBehaviour.Instance.enabled = true;
        }
    }

    /// <summary>
    /// Syncs the icon's active flag with mIconPlaneActive, only while this object's renderer is
    /// enabled and only when the two differ.
    /// </summary>
    private void CheckIconPlaneVisibility()
    {
        if (GetComponent<Renderer>().enabled)
        {
            if (m_IconPlane != null)
            {
                if (m_IconPlane.gameObject.activeSelf != mIconPlaneActive)
                    m_IconPlane.gameObject.SetActive(mIconPlaneActive);
            }
        }
    }

    /// <summary>
    /// Path stored by the video download callback and loaded by LoadVideo.
    /// </summary>
    private string mLocalPath = string.Empty;                  
    private VideoPlayerHelper.MediaType mMediaType = VideoPlayerHelper.MediaType.ON_TEXTURE_FULLSCREEN;
    private VideoPlayerHelper.MediaState mCurrentState = VideoPlayerHelper.MediaState.NOT_READY;                                           

    /// <summary>
    /// A non-null handle means that request was already made, which stops OnEnable from issuing it
    /// again.
    /// </summary>
    private WWW mVideoWww = null;              
    private WWW mThumbWww = null;              
    private WWW mThumbScanWww = null;          

    private VideoPlayerHelper mVideoPlayer = null;                   
    /// <summary>
    /// mIsInited marks a prepared, polled player. mInitInProgess marks a running init chain.
    /// mDownloadFinished marks a video file that is ready to load.
    /// </summary>
    private bool mIsInited = false;
    private bool mInitInProgess = false;
    private bool mDownloadFinished = false;
    private bool mAppPaused = false;
    private bool mIsReadFromLocal = false;

    /// <summary>
    /// Owned by this component: replaced in InitVideoTexture and destroyed in OnDestroy.
    /// </summary>
    private Texture2D mVideoTexture = null;            
    /// <summary>
    /// Position in the player's own units, saved on teardown and restored in PrepareVideo.
    /// </summary>
    private float mSeekPosition = 0.0f;                
    /// <summary>
    /// Selects UpdateVideoData polling over GetStatus in OnRenderObject.
    /// </summary>
    private bool isPlayableOnTexture = false;

    /// <summary>
    /// Desired icon visibility, set by HandleStateChange and applied by CheckIconPlaneVisibility.
    /// </summary>
    private bool mIconPlaneActive = false;
    private ImageTargetBehaviour mImageTarget;
    private Renderer mVideoMeshRenderer;


    /// <summary>
    /// Static, so every instance of this component shares it.
    /// </summary>
    static bool sLoadingLocked = false;

    /// <summary>
    /// Tap state shared between OnMouseDown and Update.
    /// </summary>
    bool mIsMouseDown = false;
    float mMouseDownCounter = 0;

    StickmenGameController m_GameController;

    /// <summary>
    /// 按钮切换播放展示方式
    /// </summary>
    private int mVideoPlayMethod = 0;             
    private Button mButtonSwitchDisplayMethod;     

    /// <summary>
    /// Pixel size of the first thumbnail, used as the video's aspect ratio in all fill sizing; 0
    /// until that thumbnail loads.
    /// </summary>
    float mVideoWidth;                            
    float mVideoHeight;                           

    // ratio rechanged
    public void SwitchVideoDisplayMethod()
    {
        // Advances the style 0, 1, 2, 0 and resizes both the thumbnail and the mesh with the same
        // formulas as OnEnable and PrepareVideo. The target size is used as returned, without the
        // portrait normalisation done there.
        Vector2 imgTargetSize = mImageTarget.GetSize();
        // From style 1 one call gives 2; from 2 it wraps to 0, so the default branches below are
        // not reached.
        mVideoPlayMethod++;
        if (mVideoPlayMethod > 2)
        {
            mVideoPlayMethod = 0;
        }

        // Thumbnail sizes are in target units times 100, as in OnEnable.
        switch (mVideoPlayMethod)
        {
            case 2:
                m_ThumbImage.rectTransform.sizeDelta = new Vector2((imgTargetSize.x * 100) * m_FillImageExt, imgTargetSize.y * 100 * m_FillImageExt);
                break;
            case 1:
                if (mVideoWidth / mVideoHeight > imgTargetSize.x / imgTargetSize.y)
                {
                    m_ThumbImage.rectTransform.sizeDelta = new Vector2((imgTargetSize.y / mVideoHeight) * mVideoWidth * 100 * m_FillImageExt, imgTargetSize.y * 100 * m_FillImageExt);
                }
                else if (mVideoWidth / mVideoHeight < imgTargetSize.x / imgTargetSize.y)
                {
                    m_ThumbImage.rectTransform.sizeDelta = new Vector2(imgTargetSize.x * 100 * m_FillImageExt, imgTargetSize.x / mVideoWidth * mVideoHeight * 100 * m_FillImageExt);
                }
                else if (mVideoWidth / mVideoHeight == imgTargetSize.x / imgTargetSize.y)
                {
                    m_ThumbImage.rectTransform.sizeDelta = new Vector2(imgTargetSize.x * 100 * m_FillImageExt, imgTargetSize.y * 100 * m_FillImageExt);

                }
                break;
            case 0:
                if (mVideoWidth / mVideoHeight > imgTargetSize.x / imgTargetSize.y)
                {
                    m_ThumbImage.rectTransform.sizeDelta = new Vector2((imgTargetSize.x * 100) * m_FillImageExt, imgTargetSize.x / mVideoWidth * mVideoHeight * 100 * m_FillImageExt);
                }
                else if (mVideoWidth / mVideoHeight < imgTargetSize.x / imgTargetSize.y)
                {
                    m_ThumbImage.rectTransform.sizeDelta = new Vector2((imgTargetSize.y / mVideoHeight) * mVideoWidth * 100 * m_FillImageExt, imgTargetSize.y * 100 * m_FillImageExt);
                }
                else if (mVideoWidth / mVideoHeight == imgTargetSize.x / imgTargetSize.y)
                {
                    m_ThumbImage.rectTransform.sizeDelta = new Vector2(imgTargetSize.x * 100 * m_FillImageExt, imgTargetSize.y * 100 * m_FillImageExt);
                }
                break;
            default:
                if (mVideoWidth / mVideoHeight > imgTargetSize.x / imgTargetSize.y)
                {
                    m_ThumbImage.rectTransform.sizeDelta = new Vector2((imgTargetSize.y / mVideoHeight) * mVideoWidth * 100 * m_FillImageExt, imgTargetSize.y * 100 * m_FillImageExt);
                    Debug.Log(((mVideoWidth / mVideoHeight).ToString()) + "," + ((imgTargetSize.x / imgTargetSize.y).ToString()));
                }
                else if (mVideoWidth / mVideoHeight < imgTargetSize.x / imgTargetSize.y)
                {
                    m_ThumbImage.rectTransform.sizeDelta = new Vector2(imgTargetSize.x * 100 * m_FillImageExt, imgTargetSize.x / mVideoWidth * mVideoHeight * 100 * m_FillImageExt);
                    Debug.Log(((mVideoWidth / mVideoHeight).ToString()) + "," + ((imgTargetSize.x / imgTargetSize.y).ToString()));
                }
                else if (mVideoWidth / mVideoHeight == imgTargetSize.x / imgTargetSize.y)
                {
                    m_ThumbImage.rectTransform.sizeDelta = new Vector2(imgTargetSize.x * 100 * m_FillImageExt, imgTargetSize.y * 100 * m_FillImageExt);
                }
                break;
        }

        // Mesh scale is in target units times 0.1 with x negated, as in PrepareVideo.
        switch (mVideoPlayMethod)
        {
            case 0:
                if (mVideoWidth / mVideoHeight > imgTargetSize.x / imgTargetSize.y)
                {
                    this.transform.localScale = new Vector3(-imgTargetSize.x * 0.1f * m_FillImageExt, 0.1f, (imgTargetSize.x / mVideoWidth * mVideoHeight) * 0.1f * m_FillImageExt);
                }
                else if (mVideoWidth / mVideoHeight < imgTargetSize.x / imgTargetSize.y)
                {
                    this.transform.localScale = new Vector3(-(imgTargetSize.y / mVideoHeight) * mVideoWidth * 0.1f * m_FillImageExt, 0.1f, imgTargetSize.y * 0.1f * m_FillImageExt);
                }
                else if (mVideoWidth / mVideoHeight == imgTargetSize.x / imgTargetSize.y)
                {
                    this.transform.localScale = new Vector3(-imgTargetSize.x * 0.1f * m_FillImageExt, 0.1f, imgTargetSize.y * 0.1f * m_FillImageExt);
                }
                break;
            case 1:
                if (mVideoWidth / mVideoHeight > imgTargetSize.x / imgTargetSize.y)
                {
                    this.transform.localScale = new Vector3(-(imgTargetSize.y / mVideoHeight) * mVideoWidth * 0.1f * m_FillImageExt, 0.1f, imgTargetSize.y * 0.1f * m_FillImageExt);
                    Debug.Log(((mVideoWidth / mVideoHeight).ToString()) + "," + ((imgTargetSize.x / imgTargetSize.y).ToString()));
                }
                else if (mVideoWidth / mVideoHeight < imgTargetSize.x / imgTargetSize.y)
                {
                    this.transform.localScale = new Vector3(-imgTargetSize.x * 0.1f * m_FillImageExt, 0.1f, (imgTargetSize.x / mVideoWidth * mVideoHeight) * 0.1f * m_FillImageExt);
                    Debug.Log(((mVideoWidth / mVideoHeight).ToString()) + "," + ((imgTargetSize.x / imgTargetSize.y).ToString()));
                }
                else if (mVideoWidth / mVideoHeight == imgTargetSize.x / imgTargetSize.y)
                {
                    this.transform.localScale = new Vector3(-imgTargetSize.x * 0.1f * m_FillImageExt, 0.1f, imgTargetSize.y * 0.1f * m_FillImageExt);
                }
                break;
            case 2:
                this.transform.localScale = new Vector3(-imgTargetSize.x * 0.1f * m_FillImageExt, 0.1f, imgTargetSize.y * 0.1f * m_FillImageExt);
                break;
            default:
                if (mVideoWidth / mVideoHeight > imgTargetSize.x / imgTargetSize.y)
                {
                    this.transform.localScale = new Vector3(-(imgTargetSize.y / mVideoHeight) * mVideoWidth * 0.1f * m_FillImageExt, 0.1f, imgTargetSize.y * 0.1f * m_FillImageExt);
                    Debug.Log(((mVideoWidth / mVideoHeight).ToString()) + "," + ((imgTargetSize.x / imgTargetSize.y).ToString()));
                }
                else if (mVideoWidth / mVideoHeight < imgTargetSize.x / imgTargetSize.y)
                {
                    this.transform.localScale = new Vector3(-imgTargetSize.x * 0.1f * m_FillImageExt, 0.1f, (imgTargetSize.x / mVideoWidth * mVideoHeight) * 0.1f * m_FillImageExt);
                    Debug.Log(((mVideoWidth / mVideoHeight).ToString()) + "," + ((imgTargetSize.x / imgTargetSize.y).ToString()));
                }
                else if (mVideoWidth / mVideoHeight == imgTargetSize.x / imgTargetSize.y)
                {
                    this.transform.localScale = new Vector3(-imgTargetSize.x * 0.1f * m_FillImageExt, 0.1f, imgTargetSize.y * 0.1f * m_FillImageExt);
                }
                break;
        }
    }

    //UI视频的抠图
    private void VideoColorCutOut(string color16)
    {
        // Cut-out applies only when it is switched on and a colour string is given. The
        // thumbnail's and the renderer's materials get the same _Switch value so the two match.
        if (m_videoColorOpen && !string.IsNullOrEmpty(color16))
        {
            m_ThumbImage.material.SetFloat("_Switch", 1);
            m_renderer.material.SetFloat("_Switch", 1);
            Debug.Log("color16" + color16);
            // The colour is parsed as an HTML-style string such as "#RRGGBB". On a failed parse,
            // _Switch stays 1 and no _Forground colour is set.
            if (ColorUtility.TryParseHtmlString(color16, out m_CutOutColor))
            {
                m_ThumbImage.material.SetColor("_Forground", m_CutOutColor);
                m_renderer.material.SetColor("_Forground", m_CutOutColor);
            }
        }
        else
        {
            // Otherwise cut-out is switched off on both materials.
            m_ThumbImage.material.SetFloat("_Switch", 0);
            m_renderer.material.SetFloat("_Switch", 0);
        }
    }
}
