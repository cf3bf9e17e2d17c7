/// <summary>
/// Holds one shared set of five integer settings, reached through GetInstance, with starting values
/// 255, 12, 96, 10 and 4. Each pair of same-named methods reads or overwrites one field, and the
/// setters apply no range check.
/// </summary>
internal sealed class AppDefaults
{
	private int brightness = 255;

	private int frameRate = 12;

	private int dpi = 96;

	private int spacing = 10;

	private int padding = 4;

	private static readonly AppDefaults instance = new AppDefaults();

	public int Brightness2()
	{
		return brightness;
	}

	public void Brightness2(int value)
	{
		brightness = value;
	}

	public int FrameRate2()
	{
		return frameRate;
	}

	public void FrameRate2(int value)
	{
		frameRate = value;
	}

	public int Dpi2()
	{
		return dpi;
	}

	public void Dpi2(int value)
	{
		dpi = value;
	}

	public int Spacing2()
	{
		return spacing;
	}

	public void Spacing2(int value)
	{
		spacing = value;
	}

	public int Padding2()
	{
		return padding;
	}

	public void Padding2(int value)
	{
		padding = value;
	}

	public static AppDefaults GetInstance()
	{
		return instance;
	}
}
