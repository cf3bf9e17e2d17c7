/*
 * Parameterless exception that takes its message from Messages.MissingDbConnectionErrorMessage.
 */
using System;

namespace RalroLin.Errors
{
	public class MissingDatabaseConnectionStringException : Exception
	{
		public MissingDatabaseConnectionStringException()
			: base(Messages.MissingDbConnectionErrorMessage) {}
	}
}
