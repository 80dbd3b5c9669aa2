/*
 * Checks both AudioAnalizer sizes against byte counts divided by 1048576.
 */
using System.IO;
using Xunit;
using YoutubeCore;

namespace Tests
{
    public class AudioAnalizerTests
    {
        /// <summary>
        /// The expected value, 5.4931640625, is compared to nine decimal places.
        /// </summary>
        [Fact]
        public void EstimateSizeIsBitrateTimesDurationInBinaryMegabytes()
        {
            // 192 kbps for 240 s is 5760000 bytes.
            Assert.Equal(5760000 / 1048576d, AudioAnalizer.EstimateSize(192, 240), 9);
        }

        [Fact]
        public void GetFileSizeIsTheFileLengthInBinaryMegabytes()
        {
            string path = Path.GetTempFileName();
            try
            {
                // 5242880 bytes is 5 × 1048576, so exactly 5.0 is expected.
                File.WriteAllBytes(path, new byte[5242880]);
                Assert.Equal(5.0, AudioAnalizer.GetFileSize(path));
            }
            finally
            {
                // Removes the temp file even if the assertion throws.
                File.Delete(path);
            }
        }
    }
}
