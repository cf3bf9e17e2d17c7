using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace ZalvaRel
{
  /// <summary>
  /// Stable identifiers made from content: the same input always gives the same GUID.
  /// </summary>
  public static class UdHash
  {
    /// <summary>
    /// A name-based GUID (RFC 4122 version 5, SHA-1) of the name, UTF-8 encoded, in the namespace.
    /// </summary>
    public static Guid CreateGuidFromName(Guid namespaceId, string name)
    {
      byte[] namespaceBytes = namespaceId.ToByteArray();
      SwapByteOrder(namespaceBytes);
      byte[] nameBytes = Encoding.UTF8.GetBytes(name);
      byte[] hash;
      using (SHA1 sha1 = SHA1.Create())
      {
        sha1.TransformBlock(namespaceBytes, 0, namespaceBytes.Length, null, 0);
        sha1.TransformFinalBlock(nameBytes, 0, nameBytes.Length);
        hash = sha1.Hash;
      }
      byte[] guid = new byte[16];
      Array.Copy(hash, 0, guid, 0, 16);
      guid[6] = (byte)((guid[6] & 0x0F) | 0x50);
      guid[8] = (byte)((guid[8] & 0x3F) | 0x80);
      SwapByteOrder(guid);
      return new Guid(guid);
    }

    /// <summary>
    /// One GUID for the whole document text.
    /// </summary>
    public static Guid CalculateXmlDocumentHash(XmlDocument document)
    {
      return HashToGuid(Encoding.UTF8.GetBytes(document.OuterXml));
    }

    /// <summary>
    /// One GUID for the GUIDs in the order given.
    /// </summary>
    public static Guid CalculateAggregateHash(params Guid[] hashes)
    {
      byte[] data = new byte[hashes.Length * 16];
      for (int i = 0; i < hashes.Length; i++)
        Array.Copy(hashes[i].ToByteArray(), 0, data, i * 16, 16);
      return HashToGuid(data);
    }

    private static Guid HashToGuid(byte[] data)
    {
      using (SHA1 sha1 = SHA1.Create())
      {
        byte[] hash = sha1.ComputeHash(data);
        byte[] guid = new byte[16];
        Array.Copy(hash, 0, guid, 0, 16);
        return new Guid(guid);
      }
    }

    /// <summary>
    /// Turns the first three fields of a GUID between .NET and network byte order.
    /// </summary>
    private static void SwapByteOrder(byte[] guid)
    {
      Swap(guid, 0, 3);
      Swap(guid, 1, 2);
      Swap(guid, 4, 5);
      Swap(guid, 6, 7);
    }

    private static void Swap(byte[] bytes, int left, int right)
    {
      byte temp = bytes[left];
      bytes[left] = bytes[right];
      bytes[right] = temp;
    }
  }
}
