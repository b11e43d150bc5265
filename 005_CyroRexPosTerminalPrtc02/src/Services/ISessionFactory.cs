namespace CyroRex.PosTerminal.Prtc02.Services
{
	/// <summary>
	/// Session factory.
	/// </summary>
	internal interface ISessionFactory
	{
		/// <summary>
		/// Creates a new session.
		/// </summary>
		/// <returns>
		/// New <see cref="ISession"/> instance.
		/// </returns>
		ISession CreateSession();
	}
}
