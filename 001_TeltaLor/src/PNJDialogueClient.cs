/*
 * Receives dialogue events for non-player characters from the lobby server, passes them to the UI
 * callback objects, and downloads the characters' video clips into a local cache. A dialogue turn
 * starts with InitDialogue and continues with a reply, with or without video. After the reply is
 * shown, the client asks the server for the next questions, which come back through
 * UpdateRadioDialogue. DownloadVideos queues a list of clips, and ManageVideoDownload starts them
 * a few at a time through StartDownloading, with the shared counter currentDownload tracking how
 * many are running. A clip needed right away is named in directDownloadId, so the queue starts it
 * ahead of the others.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.IO;

/**
 * PNJ Dialogue Client
 * Reception des infos venant du serveur
 */
public class PNJDialogueClient : MonoBehaviour {
    //Maximum number of simultaneous video downloads
    private const int maxDownload = 2; 
    //Video extenion
    private const string videoExt = ".mp4";

    //Callbacks
    public ValideDialogueCallbacks valideDialogueCallbacks;
    public JoinDialogueBoxCallbacks joinDialogueBoxCallbacks;
    public InfoDialogueBoxCallbacks infoDialogueBoxCallbacks;
    public VideoPanelCallbacks videoPanelCallbacks;

    /// <summary>
    /// ManageVideoDownload increments this before each StartDownloading, and StartDownloading
    /// decrements it on every exit path.
    /// </summary>
    private int currentDownload;
    /// <summary>
    /// Name of the clip asked for by the latest reply with video. It is stored before any extension
    /// change so it matches the raw names in ManageVideoDownload's queue, and it is cleared once
    /// handled.
    /// </summary>
    private string directDownloadId;

    #region Unity methods
    private void Start()
    {
        uLobby.Lobby.AddListener(this);

        //Creation of the downdload directory for videos
        videoPanelCallbacks.DownloadDir = Path.Combine(Application.persistentDataPath, "VideosDownload");
        Debug.Log("Video pat for downloading : " + videoPanelCallbacks.DownloadDir);
        try
        {
            if (!Directory.Exists(videoPanelCallbacks.DownloadDir))
                Directory.CreateDirectory(videoPanelCallbacks.DownloadDir);
        }
        catch (System.SystemException e)
        {
            Debug.LogError("Create directory failed : " + e.Message);
        }
    }

    private void OnDestroy()
    {
        uLobby.Lobby.RemoveListener(this);
    }
    #endregion

    #region Radio buttons message
    /// <summary>
    /// Update the radio buttons with the questions the player can choose
    /// </summary>
    /// <param name="questions"></param>
    /// <param name="nodeIds"></param>
    [RPC]
    public void UpdateRadioDialogue(string[] questions, int[] nodeIds)
    {
        StartCoroutine(valideDialogueCallbacks.UpdateRadio(questions, nodeIds));
    }
    #endregion

    #region Texte input message
    /// <summary>
    /// Update the txt of the pnj with the question wrote by the player
    /// </summary>
    /// <param name="question"></param>
    /// <param name="speakerName"></param>
    [RPC]
    public void UpdateQuestionDialogue(string[] question, string speakerName)
    {
        valideDialogueCallbacks.UpdateQuestion(question, speakerName);
    }
    #endregion

    #region Update pnj reponse
    /// <summary>
    /// Initialize the UI to start the dialogue of a PNJ
    /// </summary>
    /// <param name="pnjName"></param>
    [RPC]
    public void InitDialogue(string pnjName, int convId)
    {
        valideDialogueCallbacks.InitDialogue(pnjName, convId);
    }
    /// <summary>
    /// Update the txt of the pnj with a reponse from a PNJ
    /// Also download the video linked
    /// </summary>
    /// <param name="reponse"></param>
    /// <param name="pnj"></param>
    /// <param name="video"></param>
    [RPC]
    public void UpdateReponseWithVideo(string[] reponse, string pnj, string video, int nodeId, int convId)
    {
        // With videos disabled, the reply is shown as text only and the conversation moves on
        // after the usual delay.
        if (VideoPanelCallbacks.NO_VIDEO)
        {
            StartCoroutine(UpdateReponsePNJ(reponse, pnj, nodeId, convId));
        }
        else
        {
            //Download the video & show the player if the download already happen
            //Will show the video when the downloading is ok
            directDownloadId = video;
            // PlayVideo gets the .mp4 name, the same form passed to AddVideo and SetVideoReady, so
            // the clip is recognised whichever path makes it ready.
            StartCoroutine(videoPanelCallbacks.PlayVideo(Path.ChangeExtension(video, videoExt), pnj, nodeId, convId, reponse));
        }
    }

    [RPC]
    public void UpdateReponseWithoutVideo(string[] reponse, string pnj, int nodeId, int convId)
    {
        StartCoroutine(UpdateReponsePNJ(reponse, pnj, nodeId, convId));
    }

    public IEnumerator UpdateReponsePNJ(string[] reponse, string pnj, int nodeId, int convId)
    {
        valideDialogueCallbacks.UpdateReponse(reponse, pnj);

        // The reply stays on screen for three seconds before the server is asked for the questions
        // that follow node nodeId.
        yield return new WaitForSeconds(3);

        uLobby.Lobby.RPC("FindNextQuestionsRPC", uLobby.Lobby.lobby, nodeId, convId);
    }
    #endregion

    #region Join pnj
    /// <summary>
    /// Show the join panel for a dialogue invitation
    /// </summary>
    /// <param name="playerName"></param>
    /// <param name="pnjName"></param>
    [RPC]
    public void ShowDialogueInvit(string playerName, string pnjName, int invitId)
    {
        joinDialogueBoxCallbacks.ShowDialogueInvit(playerName, pnjName, invitId);
    }
    #endregion

    #region Info dialogue box
    /// <summary>
    /// Show the info text of the pnj
    /// </summary>
    /// <param name="message"></param>
    [RPC]
    public void ShowInfoDialogueBox(string message)
    {
        infoDialogueBoxCallbacks.ShowInfoDialogueBox(LanguageManager.CurrentLanguage.GetEntry(message));
        // Showing the info box sets the bitmap depth to -1 and HideInfoDialogueBox sets it back to
        // 10, so the two calls should come in pairs.
        videoPanelCallbacks.bitmap.localDepth = -1;
    }

    /// <summary>
    /// Hide the info text of the pnj
    /// </summary>
    [RPC]
    public void HideInfoDialogueBox()
    {
        infoDialogueBoxCallbacks.HideInfoDialogueBox();
        videoPanelCallbacks.bitmap.localDepth = 10;
    }

    [RPC]
    public void HideDialogueInvit()
    {
        joinDialogueBoxCallbacks.HideDialogueInvit();
    }
    #endregion

    [RPC]
    public void UpdateConversationPosition(Vector3 pos, int convId)
    {
        joinDialogueBoxCallbacks.UpdatePosition(pos, convId);
    }

    #region Videos
    [RPC]
    public void DownloadVideos(bool dummy, string[] videosArray)
    {
        if (!VideoPanelCallbacks.NO_VIDEO)
        {
            for (int i=0; i<videosArray.Length; i++)
            {
                string videoName = videosArray[i];
                // Each name is registered with the panel in its .mp4 form, while the raw names go
                // to the download queue; StartDownloading adds the extension itself.
                videoName = Path.ChangeExtension(videoName, videoExt);
                videoPanelCallbacks.AddVideo(videoName);
            }
            StartCoroutine(ManageVideoDownload(videosArray));
        }
    }

    /// <summary>
    /// Permet de gérer le nombre de téléchargement à un instant t
    /// </summary>
    /// <param name="videosArray"></param>
    /// <returns></returns>
    public IEnumerator ManageVideoDownload(string[] videosArray)
    {
        // Works on a copy, so the queue can be emptied without touching the caller's array.
        List<string> videosList = new List<string>(videosArray);
        while (videosList.Count > 0)
        {
            // At most one queued clip starts per frame, and only while the counter is under
            // maxDownload.
            if (currentDownload < maxDownload)
            {
                currentDownload++;
                StartCoroutine(StartDownloading(videosList[0]));
                videosList.RemoveAt(0);
            }
            // A priority clip is looked up among the names still queued, and if found it starts at
            // once whatever the counter says. If it is not there, it has already started or was
            // never queued, and the request is dropped with a warning.
            if (!string.IsNullOrEmpty(directDownloadId) && videosList.Count > 0)
            {
                int index = videosList.IndexOf(directDownloadId);
                if (index != -1)
                {
                    currentDownload++;
                    StartCoroutine(StartDownloading(directDownloadId));
                    videosList.RemoveAt(index);
                    directDownloadId = null;
                }
                else
                {
                    Debug.LogWarning("Video already in download : " + directDownloadId);
                    directDownloadId = null;
                }
            }
            // Yields one frame per pass, so the loop ends once every name has been handed to
            // StartDownloading; a priority request made after that point is not seen here.
            yield return 0;
        }
    }

    /// <summary>
    /// Download the video asked from the server
    /// To send a quick response to player don't force to wait for the download to start
    /// but download in a separate coroutine
    /// </summary>
    /// <param name="videoName"></param>
    /// <returns></returns>
    public IEnumerator StartDownloading(string videoName)
    {   
		videoName = Path.ChangeExtension(videoName, videoExt);
        string fileLocation = Path.Combine(videoPanelCallbacks.DownloadDir, videoName);
        // Rejects names that resolve outside the cache folder, such as one containing "..", and
        // gives back the slot the caller took.
        if (!IsInsideDownloadDir(fileLocation))
        {
            Debug.LogError("Invalid video name : " + videoName);
            currentDownload--;
            yield break;
        }
        string url = Path.Combine("http://203.0.113.10/videos_pnj/", videoName);
		 
        //Check if it is not already download
        if (!File.Exists(fileLocation))
        {
            bool downloadOK = false;
            // The request repeats until one returns with no error; each retry starts three seconds
            // after the previous request has finished.
            while(!downloadOK)
            {
                WWW videoLoader = new WWW(url);
                yield return videoLoader;

                if (string.IsNullOrEmpty(videoLoader.error))
                {
                    File.WriteAllBytes(fileLocation, videoLoader.bytes);
                    Debug.Log("Video downloaded : " + fileLocation);
                    downloadOK = true;
                    // Ready is signalled only after the whole file has been written to disk.
                    videoPanelCallbacks.SetVideoReady(videoName);
                }
                else
                {
                    Debug.LogError("Error donwnloading video " + url + " : " + videoLoader.error + ". Trying again");
                    yield return new WaitForSeconds(3);
                }
            }
            
        } 
        else 
        {
            videoPanelCallbacks.SetVideoReady(videoName);
        }
		
        // Frees the slot for ManageVideoDownload on both the cached path and the downloaded path.
        currentDownload--;
        yield return 1;
    }

    private bool IsInsideDownloadDir(string path)
    {
        try
        {
            // The base gets exactly one trailing separator, so a sibling folder sharing the prefix
            // fails the check. With base /data/VideosDownload/, the path
            // /data/VideosDownloadX/a.mp4 does not start with it.
            string baseDir = Path.GetFullPath(videoPanelCallbacks.DownloadDir)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            // The comparison is ordinal on fully resolved paths, so ".." segments are already
            // collapsed before the prefix test.
            return fullPath.StartsWith(baseDir, System.StringComparison.Ordinal);
        }
        catch (System.ArgumentException)
        {
            // GetFullPath throws ArgumentException for malformed paths, and such names are treated
            // as outside.
            return false;
        }
    }

    [RPC]
    public void PlayIdleVideo(string videoId, string pnjName)
    {
        // Idle clips get the same .mp4 form as every other clip.
        videoId = Path.ChangeExtension(videoId, videoExt);
        StartCoroutine(videoPanelCallbacks.PlayIdleVideo(videoId, pnjName));
    }

    [RPC]
    public void StopVideos()
    {
        if (!VideoPanelCallbacks.NO_VIDEO)
        {
            videoPanelCallbacks.StopVideos();
        }
    }
    #endregion

    #region VideoPanel
    [RPC]
    public void ShowVideoPanel()
    {
        videoPanelCallbacks.ShowVideoPanel();
    }
    #endregion
}
