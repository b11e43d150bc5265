namespace CyroRex.BrariVo.Models
{
    /// <summary>
    /// Command byte of a request packet. The code that sends these holds no byte values; the ones
    /// below are set here once, and the fake terminal of the tests reads them from this enum.
    /// </summary>
    public enum RequestCommandId
    {
        SessionStart = 'S',
        SessionClose = 'E',
        FunctionRequest = 'F',
        DataResponse = 'D',
        ValueResponse = 'V',
    }
}
