// Stand-in for pclibCS's error codes of the intercom's file protocol.
namespace pclibCS.External
{
    public enum ELnDpErrorCodes
    {
        Busy = 1,
        FileNotFound,
        IoError,
        EmergencyActive,
    }
}
