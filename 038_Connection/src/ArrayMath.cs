/*
 * Integer helpers that scale a code against 255, so a code of 255 stands for the full range.
 * FormatGaugeText and ScaleRoundedPercent pass their results through RoundOff. RoundOff picks a 1,
 * 2 or 5 step from the value's leading digit, optionally caps or refines that step by a scale, and
 * rounds half up to it. GetPackedCode instead slices a looked-up string into four-character slots.
 */
using System;

internal static class ArrayMath
{
    private const int GroupSize = 4;
    /// <summary>
    /// Each code owns a fixed four-character slot, so code 3 reads characters 12 to 15, trimmed of
    /// padding.
    /// </summary>
    internal static string GetPackedCode(int code)
    {
        int index = code * GroupSize;
        return StringResolver.Lookup(1061110061).Substring(index, GroupSize).Trim();
    }
    internal static string FormatGaugeText(int code)
    {
        // 0xFF is excluded because 255 - code would be zero. Example: code 51 gives 229500 / 204 =
        // 1125, which RoundOff with scale 0 snaps to 1000.
        if (code == 0xFF)
        {
            return string.Empty;
        }
        return RoundOff((code * 4500) / (255 - code), 0).ToString();
    }
    internal static int ScaleWithLimits(int code, int step)
    {
        // 254 and 255 select the fixed ceilings 32000 and 64000; any other step counts hundreds,
        // so code 128 with step 10 gives 128000 / 255 = 501.
        switch (step)
        {
            case 254:
                step = 32000;
                break;
            case 255:
                step = 64000;
                break;
            default:
                step *= 100;
                break;
        }
        return code * step / 255;
    }
    internal static int PercentOfScale(int code, int degrees)
    {
        return (code * 100 * degrees) / 255;
    }
    internal static int ScaleRoundedPercent(int code, int units)
    {
        // Example: code 200 with units 1000 gives 784; its step of 500 is capped at 100, so the
        // result is 800.
        return RoundOff((code * units) / 255, 100);
    }
    private static int RoundOff(int value, int scale)
    {
        //calculate the step based upon the relative size of the value and scale
        int tens = ToTens(value);
        // A positive scale caps the step. A negative scale divides the step by 10 once per unit,
        // so 1125 with scale -1 uses 100 and gives 1100. Zero keeps the step.
        if (scale > 0)
        {
            if (tens > scale)
            {
                tens = scale;
            }
        }
        else if (scale < 0)
        {
            for (; (tens > 0) && (scale < 0); tens /= 10, ++scale)
            {
                ;
            }
        }
        // Values of 10 or less get step 0 and come back unchanged.
        if (tens == 0)
        {
            return value;
        }
        return ToTens(value, tens);
    }
    private static int ToTens(int value)
    {
        // Values up to 10, negatives included, get no step.
        if (10 >= value)
        {
            return 0;
        }
        int rest = value;
        int tens = 1;
        while (10 <= rest)
        {
            rest /= 10;
            tens *= 10;
        }
        // A leading digit of 1 to 2 picks tens, 3 to 5 twice tens, and 6 to 9 five times tens, so
        // 47 gets step 20.
        if (rest <= 5)
        {
            if (rest <= 2)
            {
                return tens;
            }
            return 2 * tens;
        }
        return 5 * tens;
    }
    private static int ToTens(int value, int factor)
    {
        // Rounds half up to a multiple of factor: 47 with 20 gives 57 - 17 = 40.
        int half = value + (factor / 2);
        return half - (half % factor);
    }
}
