/*
 * Treats two VideoInfo values as equal when their AudioBitrate matches, so LINQ Distinct keeps one
 * stream per bitrate; the hash uses that field too.
 */
using System.Collections.Generic;
using YoutubeCore;

namespace ListViewContainer
{
    public class DistinctAudioComparer : IEqualityComparer<VideoInfo>
    {

        #region IEqualityComparer<VideoInfo> Members

        public bool Equals(VideoInfo x, VideoInfo y)
        {
            return x.AudioBitrate == y.AudioBitrate;
        }

        public int GetHashCode(VideoInfo obj)
        {
            return obj.AudioBitrate.GetHashCode();
        }

        #endregion
    } 
}
