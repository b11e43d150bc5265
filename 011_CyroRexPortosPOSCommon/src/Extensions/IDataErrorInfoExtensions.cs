/*
 * Throws a ValidationException carrying the object's Error text when IsNotNullNorEmpty reports
 * that text as set, and otherwise returns.
 */
using CyroRex.Common.Extensions;
using CyroRex.Validation;
using System.ComponentModel;

namespace CyroRex.Portos.POS.Common.Extensions
{
	public static class IDataErrorInfoExtensions
	{
		public static void EnsureValidity(this IDataErrorInfo self)
		{
			var errorMessage = self.Error;
			if (errorMessage.IsNotNullNorEmpty()) { throw new ValidationException(errorMessage); }
		}


	}
}
