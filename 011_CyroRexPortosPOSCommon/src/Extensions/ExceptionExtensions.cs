/*
 * Joins the Message of an exception and each nested InnerException, outermost first, one per line
 * with a trailing newline; null throws ArgumentNullException.
 */
using System;
using System.Text;

namespace CyroRex.Portos.POS.Common.Extensions
{
	public static class ExceptionExtensions
	{
		public static string FlattenErrorMessageFromInnerExceptions(this Exception ex)
		{
			var currentException = ex ?? throw new ArgumentNullException(nameof(ex));
			var sb = new StringBuilder();
			while (currentException != null)
			{
				sb.AppendLine(currentException.Message);
				currentException = currentException.InnerException;
			}

			return sb.ToString();
		}
	}
}
