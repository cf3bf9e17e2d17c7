/*
 * Signals a version mismatch: it keeps both versions and formats them into the error message, the
 * current version first and the expected one second.
 */
using System;

namespace RalroLin.Errors
{
	public class VersionMismatchException : Exception
	{
		private readonly Version mCurrentVersion;
		private readonly Version mExpectedVersion;

		public VersionMismatchException(Version current, Version expected) : base(string.Format(Errors.ErrorMessage_CommandConnectionVersionMismatch, current, expected))
		{
			mCurrentVersion = current;
			mExpectedVersion = expected;
		}

		public Version CurrentVersion => mCurrentVersion;

        public Version ExpectedVersion => mExpectedVersion;
	}
}
