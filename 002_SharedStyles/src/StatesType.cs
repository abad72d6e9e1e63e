/*
 * Two state kinds; Three comes first, so it, not Default, is the zero default.
 */
namespace SharedStyles
{
    public enum StatesType
    {
        Three,
        Default,
    }
}
