using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Key derivation of the probe from the serial numbers of the units.
/// </summary>
internal static class HashUtilities
{
   // A real serial number has eight digits.
   private const int SerialDigits = 8;

   /// <summary>
   /// Keeps the digits only; a new Pronic (node type above '6') gives its serial numbers with fewer
   /// digits, which are padded with leading zeros to the length of a real serial number.
   /// </summary>
   internal static string PadDigits ( string serialNumbers, char deviceType )
   {
      string digits = new string ( (serialNumbers ?? string.Empty).Where ( char.IsDigit ).ToArray () );
      return deviceType > '6' && digits.Length % SerialDigits != 0
         ? digits.PadLeft ( digits.Length + SerialDigits - digits.Length % SerialDigits, '0' )
         : digits;
   }

   /// <summary>
   /// Key: SHA-256 of the digits; value: the first 16 bytes of the SHA-256 of the key. No digits
   /// give no key.
   /// </summary>
   internal static KeyValuePair<byte[], byte[]> DeriveKeyPair ( string digits )
   {
      if (string.IsNullOrEmpty ( digits ))
         return new KeyValuePair<byte[], byte[]> ( null, null );
      using (var sha = SHA256.Create ()) {
         byte[] key = sha.ComputeHash ( Encoding.ASCII.GetBytes ( digits ) );
         return new KeyValuePair<byte[], byte[]> ( key, sha.ComputeHash ( key ).Take ( 16 ).ToArray () );
      }
   }
}
