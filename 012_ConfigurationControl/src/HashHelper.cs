#region Using Directives

using System;

#endregion

static class HashHelper
{
    #region Methods.

    /// <summary>
    /// Generate a hash number.
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    internal static UInt32 ComputeFnvHash(string value)
    {
        
        UInt32 hash = 0;

        if (null != value)				// Sanities
        {
            hash = 2166136261; // FNV1 initial basis

            for (int loop = 0; (loop < value.Length); ++loop)
            {
                // FNV-1a hash each character of the string
                hash = (value[loop] ^ hash) * 0x01000193; // FNV1-32 magic number!
            }
        }

        return (hash);
    }

    #endregion
}
