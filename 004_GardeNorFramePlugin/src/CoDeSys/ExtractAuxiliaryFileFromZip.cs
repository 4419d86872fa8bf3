/*
 * Reads an image kept inside a project file opened as a zip archive. The entry is named by the
 * lowercased key plus ".auxiliary"; its bytes are copied into memory and turned into a WPF Image
 * by PictureHandling. An empty file or a missing entry gives null.
 */
using System;
using System.IO;
using System.Windows.Controls;
using _3S.CoDeSys.Compression.Zip;
using GardeNor.Frame.Plugin.Domain;

namespace GardeNor.Frame.Plugin.CoDeSys
{
  class ExtractAuxiliaryFileFromZip : IExtractAuxiliaryFileFromZip
  {
    public Image ExtractImage(FileInfo project, string key)
    {
      // An empty file returns null before any zip parsing is attempted.
      if(project.Length == 0)
        return null;

      ZipFile zipFile = new ZipFile(project.FullName);
      try
      {
        // For example, key "Logo" looks up the entry "logo.auxiliary".
        var entryForPictureFile = zipFile.GetEntry(key.ToLower() + ".auxiliary");
        if(entryForPictureFile == null)
          return null;

        using(Stream fileStream = zipFile.GetInputStream(entryForPictureFile))
        {
          return CreatePictureFromStream(fileStream);
        }
      }
      finally
      {
        // Runs on every path, including the early null return and exceptions from image creation.
        zipFile.Close();
      }
    }

    private static Image CreatePictureFromStream(Stream stream)
    {
      using(MemoryStream memoryStream = new MemoryStream())
      {
        int byteRead;

        // Copies byte by byte until ReadByte signals the end of the entry with -1.
        while((byteRead = stream.ReadByte()) != -1)
        {
          memoryStream.WriteByte((byte)byteRead);
        }

        memoryStream.Position = 0;

        byte[] bytes = new byte[memoryStream.Length];
        memoryStream.Read(bytes, 0, bytes.Length);

        return PictureHandling.CreateImage(bytes, null);
      }
    }

  }
}
