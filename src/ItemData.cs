/*
 * Holds one list row's shown text and state, the Guid ListViewCtrl finds it by, and the streams
 * Add received.
 */
using System;

namespace ListViewContainer
{
    public class ItemData
    {
        public string FileName { get; set; }
        public string Format { get; set; }
        public string Size { get; set; }
        public string ETA { get; set; }
        public int Progress { get; set; }
        public string ProgressString { get; set; }
        public bool IsIndeterminate { get; set; }
        public Guid Guid { get; set; }
        public bool ConvertRequired { get; set; }
        /// <summary>
        /// Audio bitrate in kbps passed to Add; for MP3, AAC and OGG rows it names the file and
        /// drives the size estimate.
        /// </summary>
        public int ConvertBitrate { get; set; }
        public YoutubeCore.VideoInfo VideoInfo { get; set; }
        public YoutubeCore.VideoInfo VideoInfoAudio { get; set; }
        public System.Windows.Visibility IsVisibleButton { get; set; }
    }
}
