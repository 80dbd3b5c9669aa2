/*
 * Video kinds for VideoInfo; Mpeg4, value 0, is the default.
 */
namespace YoutubeCore
{
    public enum VideoType
    {
        Mpeg4
    }
}
