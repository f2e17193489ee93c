/*
 * Plays full-screen videos into a UIBitmap through a MediaPlayerCtrl found among its children.
 * Start runs the intro for the current language, then opens connectionPanel and deactivates the
 * object. Dialogue videos are tracked by filename in a VideoState list: AddVideo registers a name,
 * and SetVideoReady or LoadVideo marks it ready. PlayVideo and PlayIdleVideo wait on that flag
 * before loading the file from downloadDir. When a dialogue video ends or PasserAnswer is set, the
 * lobby receives a PlayIdle RPC.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using GalvinorDialogue;
using TeltaLor;

public class VideoPanelCallbacks : MonoBehaviour
{
    public UIBitmap bitmap;
    public GUI_Panel panel;
    public InfoDialogueBoxCallbacks infoDialogueBoxCallbacks;
    public ValideDialogueCallbacks valideDialogueCallbacks;

    /// <summary>
    /// Filenames are unique because AddVideo skips names already present, so each lookup loop
    /// matches at most one entry.
    /// </summary>
    private List<VideoState> videos = new List<VideoState>();
    private MediaPlayerCtrl mediaPlayer;
    private bool showVideo;
    private string downloadDir;
    /// <summary>
    /// Read here only in Start, where true makes the object deactivate itself, so no intro plays and
    /// connectionPanel is not opened from here; PNJDialogueClient also reads it to skip dialogue videos.
    /// </summary>
    public static bool NO_VIDEO = false;
    public GUI_Panel connectionPanel;

    /// <summary>
    /// Ends the wait in PlayVideo early, for the answer playing: PlayVideo clears it once that answer ends.
    /// </summary>
    private bool passerAnswer;
    private bool passerIntro;
    /// <summary>
    /// Set only at the very end of the intro; until then StopVideos leaves the object active.
    /// </summary>
    private bool introDone;
    private Transform passerBtnTransform;

    #region Properties
    public List<VideoState> Videos
    {
        get { return videos; }
        set { videos = value; }
    }

    public string DownloadDir
    {
        get { return downloadDir; }
        set { downloadDir = value; }
    }

    public bool PasserAnswer
    {
        get { return passerAnswer; }
        set { passerAnswer = value; }
    }
    #endregion
    void Start()
    {
        if (!NO_VIDEO)
        {
            this.bitmap.angle = 180;
            mediaPlayer = transform.GetComponentInChildren<MediaPlayerCtrl>();

            // Needs a direct child named passer_button; Transform.Find returns null otherwise and
            // the next line throws.
            passerBtnTransform = transform.Find("passer_button");
            passerBtnTransform.gameObject.SetActive(false);
            // The intro runs as a coroutine on this object, so deactivating the object stops it.
            StartCoroutine(PlayIntroVideo());
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Upper-cases the current language extension, so "fr" gives "FR"; it throws if LanguageManager
    /// has not yet set CurrentLanguage.
    /// </summary>
    public string Local()
    {
        return LanguageManager.CurrentLanguage.LanguageExtension.ToUpper();
    }

    /// <summary>
    /// Joue la vidéo d'intro
    /// </summary>
    /// <returns></returns>
    public IEnumerator PlayIntroVideo()
    {
        Debug.Log("Start video intro : "+Application.persistentDataPath + "/OFABULIS_"+Local()+"_01-SOLO_Light_v2_720.mp4");
        mediaPlayer.Load("file:///" + Application.persistentDataPath + "/OFABULIS_"+Local()+"_01-SOLO_Light_v2_720.mp4");
        mediaPlayer.SetLoop(false);
        mediaPlayer.Play();
        bitmap.Texture = mediaPlayer.GetVideoTexture();
        passerBtnTransform.gameObject.SetActive(true);

        float duration = mediaPlayer.GetDuration();
        int nbframes = mediaPlayer.GetSeekPosition();

        // Waits frame by frame for playback to start, then until the player reaches END; the skip
        // flag ends either wait.
        while (!passerIntro && mediaPlayer.CurrentState != MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING)
            yield return true;

        while (!passerIntro && mediaPlayer.CurrentState != MediaPlayerCtrl.MEDIAPLAYER_STATE.END)
        {
            yield return true;
        }

        // introDone is still false here, so StopVideos does not deactivate the object and this
        // coroutine survives the half-second pause below.
        StopVideos();
        passerBtnTransform.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        // With closeOthers true, GUIManager closes the other panels first, so connectionPanel ends
        // on top of the stack and focused.
        GUIManager.Instance.DisplayPanel(connectionPanel, true);

        introDone = true;
        this.gameObject.SetActive(false);
    }
    /// <summary>
    /// Un video a downloader
    /// </summary>
    /// <param name="filename"></param>
    public void AddVideo(string filename)
    {
        for (int i = 0; i < videos.Count; i++)
        {
            if (videos[i].Filename == filename)
                return;
        }
        videos.Add(new VideoState(filename));
    }
    /// <summary>
    /// Un video a finir de downloader
    /// </summary>
    /// <param name="filename"></param>
    public void SetVideoReady(string filename)
    {
        // Flips the flag that the loops in PlayVideo and PlayIdleVideo poll each frame; unknown
        // names are ignored.
        for (int i = 0; i < videos.Count; i++)
        {
            if (videos[i].Filename == filename)
                videos[i].IsReady = true;
        }
    }

    public void ShowVideoPanel()
    {
        this.gameObject.SetActive(true);
        bitmap.enabled = false;
    }

    public IEnumerator LoadVideo(string videoFile)
    {
        Debug.Log("donwload dir : "+downloadDir);
        // Every call resets downloadDir to the VideosDownload folder under persistentDataPath,
        // replacing any value set through DownloadDir.
        downloadDir = Path.Combine(Application.persistentDataPath, "VideosDownload");
        Debug.Log("donwload dir post: " + downloadDir);
        string url = "file:///" + Path.Combine(downloadDir, videoFile);
        url = videoFile;
        // Stores videoFile as given in Filepath; all work is done before the single yield.
        for (int i = 0; i < videos.Count; i++)
        {
            if (videos[i].Filename == videoFile)
            {
                videos[i].IsReady = true;
                videos[i].Filepath = url;
            }
        }

        yield return 1;
    }

    public IEnumerator PlayVideo(string videoFile, string pnjName, int nodeId, int convId, string[] subtitle)
    {
        showVideo = true;
        for (int i = 0; i < videos.Count; i++)
        {
            if (videos[i].Filename.Equals(videoFile))
            {
                // While the file is not ready, a loading box shows and the bitmap depth drops to
                // -1; depth returns to 10 once IsReady turns true.
                if (!videos[i].IsReady)
                {
                    infoDialogueBoxCallbacks.ShowInfoDialogueBox("Video loading...");
                    bitmap.localDepth = -1;
                    while (!videos[i].IsReady)
                    {
                        yield return true;
                    }
                    infoDialogueBoxCallbacks.HideInfoDialogueBox();
                    bitmap.localDepth = 10;
                }
                bitmap.enabled = true;
                if(mediaPlayer == null)
                {
                    mediaPlayer = transform.FindChild("VideoManager").gameObject.AddComponent<MediaPlayerCtrl>();
                }
                // The path comes from downloadDir, not from VideoState.Filepath, so downloadDir
                // must be set before playback.
                string url = "file:///" + Path.Combine(downloadDir, videoFile);
                mediaPlayer.Load(url);
                mediaPlayer.Stop();
                mediaPlayer.SetLoop(false);
                mediaPlayer.Play();
                bitmap.Texture = mediaPlayer.GetVideoTexture();

                float duration = mediaPlayer.GetDuration();
                valideDialogueCallbacks.UpdateReponse(subtitle, pnjName);
                int nbframes = mediaPlayer.GetSeekPosition();

                while (!passerAnswer && mediaPlayer.CurrentState != MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING)
                    yield return true;

                while (!passerAnswer && mediaPlayer.CurrentState != MediaPlayerCtrl.MEDIAPLAYER_STATE.END)
                {
                    yield return true;
                }
                passerAnswer = false;
                break;
            }
        }

        // Sent after the loop whether or not a matching video was found, so an unknown file
        // triggers the idle request at once.
        uLobby.Lobby.RPC("PlayIdle", uLobby.Lobby.lobby, pnjName, nodeId, convId);
    }

    /// <summary>
    /// Same readiness wait as PlayVideo, but the video loops and the coroutine returns right after
    /// starting it; mediaPlayer is used as it stands, not recreated.
    /// </summary>
    public IEnumerator PlayIdleVideo(string videoFile, string pnjName)
    {
        for (int i = 0; i < videos.Count; i++)
        {
            if (videos[i].Filename == videoFile)
            {
                if (!videos[i].IsReady)
                {
                    infoDialogueBoxCallbacks.ShowInfoDialogueBox("Video loading...");
                    bitmap.localDepth = -1;
                    while (!videos[i].IsReady)
                    {
                        yield return true;
                    }
                    infoDialogueBoxCallbacks.HideInfoDialogueBox();
                    bitmap.localDepth = 10;
                }
                string url = "file:///" + Path.Combine(downloadDir, videoFile);
                mediaPlayer.Load(url);
                mediaPlayer.Stop();
                mediaPlayer.SetLoop(true);
                mediaPlayer.Play();
                bitmap.Texture = mediaPlayer.GetVideoTexture();
                valideDialogueCallbacks.IsReadyToUpdate = true;
                valideDialogueCallbacks.IsReadyToUpdate = true;
                break;
            }
        }
    }

    public void StopVideos()
    {
        showVideo = false;
        infoDialogueBoxCallbacks.HideInfoDialogueBox();
        mediaPlayer.Stop();
        // The component is destroyed after 0.1 s; afterwards the field compares equal to null,
        // which makes PlayVideo add a fresh one.
        Destroy(mediaPlayer,0.1f);
        if (introDone)
        {
            this.gameObject.SetActive(false);
        }
        valideDialogueCallbacks.IsReadyToUpdate = true;
    }

    public void OnClicPasserIntro()
    {
        // The intro loop sees this on its next frame; it is never reset.
        passerIntro = true;
    }
}
