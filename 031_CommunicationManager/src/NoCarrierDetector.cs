internal sealed class NoCarrierDetector
{
	internal static readonly byte[] NoCarrierPattern = new byte[10]
	{
		78, 79, 32, 67, 65, 82, 82, 73, 69, 82
	};

	private int matchIndex;

	internal void Reset()
	{
		matchIndex = 0;
	}

	/// <summary>
	/// Returns the index just past the CR or LF that follows a full match, or -1. matchIndex
	/// persists across calls, so a match split over buffers is still found.
	/// </summary>
	internal int Search(byte[] buffer, int offset, int length)
	{
		int num = offset + length;
		while (offset < num)
		{
			if (matchIndex == NoCarrierPattern.Length)
			{
				matchIndex = 0;
				if (buffer[offset] == 13 || buffer[offset] == 10)
				{
					return ++offset;
				}
			}
			else if (buffer[offset] == NoCarrierPattern[matchIndex])
			{
				offset++;
				matchIndex++;
			}
			else if (matchIndex == 0)
			{
				offset++;
			}
			else
			{
				// On a mid-pattern mismatch the same byte is retried against the pattern start,
				// without advancing.
				matchIndex = 0;
			}
		}
		return -1;
	}
}
