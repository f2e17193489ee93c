/*
 * Download status of one video, keyed by Filename: it starts not ready and VideoPanelCallbacks
 * flips IsReady, which its playback coroutines poll each frame.
 */
namespace GalvinorDialogue
{
    public class VideoState
    {
        private string filename;
        /// <summary>
        /// Null until LoadVideo sets it.
        /// </summary>
        private string filepath;
        private bool isReady;

        public VideoState(string pFilename)
        {
            filename = pFilename;
            isReady = false;
        }

        public string Filename
        {
            get { return filename; }
            set { filename = value; }
        }

        public string Filepath
        {
            get { return filepath; }
            set { filepath = value; }
        }

        public bool IsReady
        {
            get { return isReady; }
            set { isReady = value; }
        }
    }
}
