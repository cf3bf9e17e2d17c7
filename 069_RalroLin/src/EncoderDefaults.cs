/// <summary>
/// Holds five integer settings that start at 255, 12, 96, 10 and 4, each with a get/set pair.
/// GetDefaults returns one shared static instance, so setting values on it changes them for every
/// later caller; CipherStreamFactory instead builds its own instance and sets only the max count.
/// </summary>
internal sealed class EncoderDefaults
{
	private static readonly EncoderDefaults defaults = new EncoderDefaults();

	private int maxCount = 255;

	private int level = 12;

	private int blockLength = 96;

	private int retries = 10;

	private int threads = 4;

	public int GetMaxCount()
	{
		return maxCount;
	}

	public void SetMaxCount(int value)
	{
		maxCount = value;
	}

	public int GetLevel()
	{
		return level;
	}

	public void SetLevel(int value)
	{
		level = value;
	}

	public int GetBlockLength()
	{
		return blockLength;
	}

	public void SetBlockLength(int value)
	{
		blockLength = value;
	}

	public int GetRetries()
	{
		return retries;
	}

	public void SetRetries(int value)
	{
		retries = value;
	}

	public int GetThreads()
	{
		return threads;
	}

	public void SetThreads(int value)
	{
		threads = value;
	}

	public static EncoderDefaults GetDefaults()
	{
		return defaults;
	}
}
