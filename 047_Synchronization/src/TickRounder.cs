using System;

/// <summary>
/// 値の換算と丸めを行うクラス。
/// </summary>
internal static class TickRounder
{
    /// <summary>
    /// コード表から4文字のコードを取得する。
    /// </summary>
    /// <param name="ttlv">コード表の位置。</param>
    /// <returns>前後の空白を除いたコード。</returns>
    internal static string LookupCode(int ttlv)
    {
        var slitm = ResourceLookup.GetString(42273814);
        // Each code takes 4 characters of the table, so position 3 reads characters 12 to 15. A
        // position past the end of the table makes Substring throw.
        int tbrs = ttlv * 4;
        return slitm.Substring(tbrs, 4).Trim();
    }

    /// <summary>
    /// 値を換算し、丸めた文字列を取得する。
    /// </summary>
    /// <param name="brgtfk">0～255 の値。</param>
    /// <returns>丸めた値の文字列。255 の場合は空文字列。</returns>
    internal static string FormatRounded(int brgtfk)
    {
        // 255 would make the divisor zero.
        if (brgtfk == 255)
            return string.Empty;
        // Example: 128 gives 128*4500/127 = 4535, which is rounded to step 2000, giving 4000.
        return ScaleT(brgtfk * 4500 / (255 - brgtfk), 0).ToString();
    }

    /// <summary>
    /// 0～255 の値を指定範囲に換算する。
    /// </summary>
    /// <param name="tbrsv">0～255 の値。</param>
    /// <param name="dcvstnm">範囲の指定値。</param>
    /// <returns>換算した値。</returns>
    internal static int ScaleByteValue(int tbrsv, int dcvstnm)
    {
        const int SOUBI = 100;
        int sprm;
        switch (dcvstnm)
        {
            // 254 and 255 do not follow the value*100 rule; they map to fixed ranges.
            case 254:
                sprm = 32000;
                break;
            case 255:
                sprm = 64000;
                break;
            default:
                sprm = dcvstnm * SOUBI;
                break;
        }

        // Example: 128 with range 10 gives 128*1000/255 = 501.
        return tbrsv * sprm / 255;
    }

    /// <summary>
    /// 0～255 の値を百分率に換算する。
    /// </summary>
    /// <param name="hkndt">換算元の値。</param>
    /// <param name="tbrsf">0～255 の値。</param>
    /// <returns>換算した値。</returns>
    internal static int ScaleToPercent(int hkndt, int tbrsf)
    {
        const int SOUBI = 100;

        // Multiplying before dividing keeps integer division from truncating early. Example: 3 and
        // 128 give 38400/255 = 150.
        return hkndt * SOUBI * tbrsf / 255;
    }

    /// <summary>
    /// 0～255 の値で換算した値を丸めて取得する。
    /// </summary>
    /// <param name="hkndt">換算元の値。</param>
    /// <param name="tbrsf">0～255 の値。</param>
    /// <returns>丸めた値。</returns>
    internal static int RoundScaledValue(int hkndt, int tbrsf)
    {
        // Step is capped at 100. Example: 3137 rounds to 3100, not 4000.
        return ScaleT(hkndt * tbrsf / 255, 100);
    }

    /// <summary>
    /// 値を切りのよい刻みに丸める。
    /// </summary>
    /// <param name="brgtnm">丸める値。</param>
    /// <param name="table">
    /// 刻みの指定。
    /// 正: 刻みの上限、 負: 刻みを 1/10 にする回数、 0: 指定なし
    /// </param>
    /// <returns>丸めた値</returns>
    private static int ScaleT(int brgtnm, int table)
    {
        int step = GetScaleTStep(brgtnm);
        if (table > 0)
        {
            if (step > table)
                step = table;
        }
        else if (table < 0)
        {
            // Each negative unit divides the step by 10 and stops at 0. Step 200 with -2 gives 2.
            for (; step > 0 && table < 0; step /= 10, table++)
            {
            }
        }

        // Step 0 leaves the value unrounded and avoids modulo by zero.
        if (step == 0)
            return brgtnm;
        return ScaleBrightness(brgtnm, step);
    }

    /// <summary>
    /// 値の大きさに応じた刻み (1, 2, 5 の 10 のべき乗倍) を取得する。
    /// </summary>
    /// <param name="brgtnm">値</param>
    /// <returns>刻み。10 以下の場合は 0。</returns>
    private static int GetScaleTStep(int brgtnm)
    {
        if (brgtnm <= 10)
            return 0;

        int sbrgt = brgtnm;
        int step = 1;
        while (sbrgt >= 10)
        {
            sbrgt /= 10;
            step *= 10;
        }

        // Leading digit 1-2 gives 1, 3-5 gives 2, 6-9 gives 5, times the power of ten. Example:
        // 742 gives 500.
        if (sbrgt <= 5)
        {
            if (sbrgt <= 2)
                return step;
            return 2 * step;
        }

        return 5 * step;
    }

    /// <summary>
    /// 値を刻みの倍数に四捨五入する。
    /// </summary>
    /// <param name="brgtnm">値</param>
    /// <param name="step">刻み</param>
    /// <returns>刻みの倍数にした値</returns>
    private static int ScaleBrightness(int brgtnm, int step)
    {
        // Adding half a step rounds half up. Example: 175 with step 50 gives 225-25 = 200.
        int cpntull = brgtnm + (step / 2);
        return cpntull - (cpntull % step);
    }
}
