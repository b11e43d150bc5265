namespace CyroRex.BrariVo.Models
{
    /// <summary>
    /// Command byte of a packet from the terminal: progress messages (info, data and value
    /// requests) and the final answers. The byte values are set here once, like those of
    /// <see cref="RequestCommandId"/>.
    /// </summary>
    public enum ResponseCommandId
    {
        Info = 'I',
        DataRequest = 'd',
        ValRequest = 'v',
        Resp = 'R',
        Realize = 'r',
    }
}
