/*
 * Detects an encrypted project by comparing its first bytes with a fixed 16-byte marker. A missing
 * file is reported as not encrypted.
 */
using System.Linq.Expressions;
using _3S.CoDeSys.DeviceObject;

namespace GardeNor.Frame.Plugin.Domain
{
  using System;
  using System.IO;

  internal class ProjectEncryption
  {
    /// <summary>
    /// Guid.ToByteArray stores the first three groups little-endian, so the marker's byte order
    /// differs from the GUID's text order.
    /// </summary>
    private static readonly byte[] ENCRYPTION_MAGIC = new Guid("{00A80513-758B-4e0b-9EDE-5AA029530F3A}").ToByteArray();

    public bool IsEncrypted(FileInfo project)
    {
      if(!project.Exists)
        return false;

      using(FileStream fs = project.OpenRead())
      {
        byte[] firstBytes = new byte[ENCRYPTION_MAGIC.Length];
        fs.Read(firstBytes, 0, firstBytes.Length);

        if(AreEqualWithEncryptionBytes(firstBytes))
          return true;
      }

      return false;
    }

    private static bool AreEqualWithEncryptionBytes(byte[] firstBytes)
    {
      // firstBytes has the marker's length, so indexing ENCRYPTION_MAGIC stays in range.
      for(int i = 0;i < firstBytes.Length;i++)
      {
        if(firstBytes[i] != ENCRYPTION_MAGIC[i])
          return false;
      }

      return true;
    }
  }
}
