/*
 * Checks that Distinct with DistinctAudioComparer keeps one stream per AudioBitrate, the first one
 * met, in input order.
 */
using System.Linq;
using ListViewContainer;
using Xunit;
using YoutubeCore;

namespace Tests
{
    public class DistinctAudioComparerTests
    {
        [Fact]
        public void DistinctKeepsTheFirstStreamOfEachBitrate()
        {
            // Held by reference so Assert.Same can show that the earlier of the two 128 kbps
            // streams survived.
            VideoInfo first128 = new VideoInfo() { AudioBitrate = 128, Duration = 1 };
            VideoInfo[] streams =
            {
                new VideoInfo() { AudioBitrate = 192 },
                first128,
                new VideoInfo() { AudioBitrate = 128, Duration = 2 },
                new VideoInfo() { AudioBitrate = 96 },
            };

            VideoInfo[] kept = streams.Distinct(new DistinctAudioComparer()).ToArray();

            // 192, 128, 96 is the order of first appearance.
            Assert.Equal(new[] { 192, 128, 96 }, kept.Select(v => v.AudioBitrate));
            Assert.Same(first128, kept[1]);
        }
    }
}
