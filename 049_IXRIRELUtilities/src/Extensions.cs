using ZalvaRel;

namespace IXRIREL.Utilities
{
	/// <summary>
	/// Utility methods.
	/// </summary>
	public static class Extensions
	{
		/// <summary>
		/// Created once per process for the whole application.
		/// </summary>
		private static readonly UdHelp Help = new UdHelp(@"IXRIREL.chm");

		/// <summary>
		/// Help file path.
		/// </summary>
		public static string HelpFilePath
		{
			get { return Help.Location!; }
		}
	}
}
