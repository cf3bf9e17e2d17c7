using System.Diagnostics;

namespace ZalvaRel
{
	/// <summary>
	///   A synthetic structure that helps debug the code
	/// </summary>
	public struct Dbg
	{
		/// <summary>
		///   Constructs the debug info struct.
		/// </summary>
		/// <remarks>The methods will be conditionlay elided if the code
		///   is compiled in Release configuration.</remarks>
		public Dbg(string customId,
			[System.Runtime.CompilerServices.CallerMemberName] string memberName = "",
			[System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
			[System.Runtime.CompilerServices.CallerLineNumber] int sourceLineNumber = 0)
		{
		}

		/// <summary>
		///   Prints the debug output to the console and into the attached debugger.
		/// </summary>
		/// <remarks>Thanks to the Conditional attribute on the method,
		///   the code will be completety removed by the compiler if compiled in
		///   the release configuration.</remarks>
		/// <param name="info">Custom additional message.</param>
		/// <param name="sourceFilePath">Reserved.</param>
		/// <param name="sourceLineNumber">Reserved.</param>
		[Conditional("DEBUG")]
		public void Print(
			string info = null,
			[System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
			[System.Runtime.CompilerServices.CallerLineNumber] int sourceLineNumber = 0)
		{
		}

		private static string GetFrame(StackFrame frame, string info, int i)
		{
			return string.Empty;
		}
	}
}
