namespace CalveTec
{
    /// <summary>
    /// Platobne metody
    /// </summary>
    public enum CardPayStatus
    {
        /// <summary>
        /// Not know or received
        /// </summary>
        None = 0,

        /// <summary>
        /// Payment in progress
        /// </summary>
        InProgress = 1,

        /// <summary>
        /// Successful
        /// </summary>
        Successful = 2,

        /// <summary>
        /// UnSuccessful
        /// </summary>
        UnSuccessful = 3,

        /// <summary>
        /// Is not allowed
        /// </summary>
        NotAllowed = 4
        
    }
}
