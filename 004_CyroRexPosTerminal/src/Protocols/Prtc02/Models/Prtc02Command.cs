namespace CyroRex.PosTerminal.Protocols.Prtc02.Models
{
    /// <summary>
    /// The char value is the command code sent in a frame. The comments say which side sends each
    /// request or response.
    /// </summary>
    public enum Prtc02Command
    {
        /// <summary> POS terminal session open request </summary>
        SessionStart = 'S',

        /// <summary> use case session open response </summary>
        SessionStartConfirmed = 'R',

        /// <summary> use case session close request </summary>
        SessionFinish = 'F',

        /// <summary> POS terminal session close response </summary>
        SessionFinishConfirmed = 'C',

        /// <summary> use case force session termination request (in case of a previously missing session finish, for example) </summary>
        SessionTermination = 'E',

        /// <summary> POS terminal request to a back-end service </summary>
        ServiceRequest = '0',

        /// <summary> use case response to POS terminal´s service request </summary>
        ServiceRequestResponse = '1',

        /// <summary> use case request for information, service state message or status change notification </summary>
        Info = '2',

        /// <summary> use case input data request </summary>
        InputRequest = '3',

        /// <summary> POS terminal´s input data response </summary>
        InputRequestResponse = '4',
    }
}
