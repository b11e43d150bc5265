namespace CalveTec
{
    /// <summary>
    /// Strana 70
    /// </summary>
    public enum FtCustomerIdType
    {
        /// <summary>
        ///  	IČO odberateľa
        /// </summary>
        ICO = 0,

        /// <summary>
        ///     DIČ odberateľa
        /// </summary>
        DIC = 1,

        /// <summary>
        ///     IĆ DPH odberateľa
        /// </summary>
        ICDPH = 2,

        /// <summary>
        ///     Iný (ak predchádzajúce neplatia)
        /// </summary>
        Other = 3


    }
}
