namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Models
{
    /// <summary>
    /// Where the closing of a ticket stands.
    /// </summary>
    public enum TicketCloseStatus
    {
        Closing,
        Closed,
        CloseError
    }

    /// <summary>
    /// Where the processing of a ticket's orders stands.
    /// </summary>
    public enum TicketOrderProcessStatus
    {
        Processing,
        Processed,
        ProcessError
    }

    /// <summary>
    /// Where applying a newer version of a ticket, saved elsewhere, stands.
    /// </summary>
    public enum ResourceUdpateStatus
    {
        UpdateAvailable,
        Resolved,
        Cancelled
    }
}
