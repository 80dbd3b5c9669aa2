namespace YoutubeCore
{
    /// <summary>
    /// One stream of a video, filled by the downloader that hosts the list.
    /// </summary>
    public class VideoInfo
    {
        /// <summary>The audio bitrate in kbps.</summary>
        public int AudioBitrate { get; set; }

        /// <summary>The height in lines, for example 720; 0 for an audio-only stream.</summary>
        public int Resolution { get; set; }

        /// <summary>The length in seconds.</summary>
        public int Duration { get; set; }

        public VideoType VideoType { get; set; }
        public AudioType AudioType { get; set; }
    }
}
