using System.IO;

namespace YoutubeCore
{
    /// <summary>
    /// Sizes of audio, in binary megabytes.
    /// </summary>
    public static class AudioAnalizer
    {
        /// <summary>
        /// The size of duration seconds of audio at bitrate kbps, that is bitrate * 1000 / 8 bytes
        /// a second. For example, 192 kbps for 240 s is 5760000 bytes, about 5.49.
        /// </summary>
        public static double EstimateSize(int bitrate, int duration)
        {
            double bytes = (double)bitrate * 1000 / 8 * duration;
            return bytes / 1024 / 1024;
        }

        /// <summary>
        /// The length of the file. A missing file throws FileNotFoundException.
        /// </summary>
        public static double GetFileSize(string fullpath)
        {
            return new FileInfo(fullpath).Length / 1024d / 1024d;
        }
    }
}
