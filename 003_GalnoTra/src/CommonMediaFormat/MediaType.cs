/*
 * Distinguishes audio from video media; these are its only two values.
 */
namespace CommonMediaFormat
{
    public enum MediaType
    {
        Media_Audio,
        Media_Video
    }
}
