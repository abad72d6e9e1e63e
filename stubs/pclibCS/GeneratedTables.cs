// Stand-in for pclibCS's generated enumerations of the server's tables.
namespace pclibCS.Generated.GeneratedTables
{
    public enum GenLIFT_TYPE
    {
        UNKNOWN,
        LIFT_8,
    }

    public enum GenALARM_CALL_STATE
    {
        Unknown,
        Missed,
        Received,
        Made,
        MadeAnswered,
        Transferred,
        General,
        Dispatched,
        Answered,
        Transfered,
        NoSucess,
    }
}
