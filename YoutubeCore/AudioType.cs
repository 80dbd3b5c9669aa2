/*
 * Audio kinds a VideoInfo stream carries; None, value 0, is the default.
 */
namespace YoutubeCore
{
    public enum AudioType
    {
        None,
        Aac
    }
}
