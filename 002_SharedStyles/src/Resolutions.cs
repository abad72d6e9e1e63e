/*
 * Lists screen sizes as width by height; UNKNOWN comes first, so it is the zero default.
 */
namespace SharedStyles
{
    public enum Resolutions
    {
        UNKNOWN,
        R1024x768,
        R1366x768,
        R1920x1080,
    }
}
