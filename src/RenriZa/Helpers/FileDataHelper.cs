/*
 * Reads files from the system temp folder whose names take the form "<prefix>___<name>". Each is
 * returned either as a reference to the path or with its bytes loaded, and in both cases under the
 * part after the separator. ConvertToClient later loads the bytes of a path-backed file. Both
 * lookups reject names that resolve outside the temp folder.
 */
using System;
using System.Linq;
using System.Web;
using DecisionsFramework;
using DecisionsFramework.Data.DataTypes;
using System.IO;

namespace RenriZa.Helpers
{
   public static class FileDataHelper
   {
      /// <summary>
      /// Names need a non-empty part on each side of this separator, or the [1] indexing below
      /// throws: "abc___report.pdf" gives "report.pdf", "a___b___c" gives "b", and "___report.pdf"
      /// gives one part and throws.
      /// </summary>
      internal const String FILE_PATH_NAME_SAPERATOR = "___";
      internal const String TEMP_DIRECTORY_NAME = "TEMP_FILE_DATA";
      /// <summary>
      /// Copies from the stream's current position in 16384-byte chunks until Read returns 0; the
      /// stream is not disposed here.
      /// </summary>
      internal static byte[] StreamToBytes(Stream s)
      {
         byte[] buf = new byte[0x4000];
         using (var ms = new MemoryStream())
         {
            int bytesRead;
            while ((bytesRead = s.Read(buf, 0, buf.Length)) > 0)
            {
               ms.Write(buf, 0, bytesRead);
            }
            return ms.ToArray();
         }
      }

      /// <summary>
      /// Returns null when the file is missing or lies outside the temp folder; the file is not
      /// read.
      /// </summary>
      internal static FileDataWithReferencePath GetFileDataWithReferencePath(String fileName)
      {
         String fullFilePath = Path.Combine(GetTempFileDataDirectory(), fileName);
         fileName = fileName.Split(new String[] { FILE_PATH_NAME_SAPERATOR }, StringSplitOptions.RemoveEmptyEntries)[1];
         FileDataWithReferencePath filedata = null;
         if (IsInsideFolder(GetTempFileDataDirectory(), fullFilePath) && File.Exists(fullFilePath))
         {
            filedata = new FileDataWithReferencePath();
            filedata.FilePath = fullFilePath;
            filedata.FileName = fileName;
         }
         return filedata;
      }

      /// <summary>
      /// A path outside the temp folder throws FileNotFoundException; a missing file inside it
      /// throws from File.OpenRead.
      /// </summary>
      internal static FileData GetFileData(String fileName)
      {
         String fullFilePath = Path.Combine(GetTempFileDataDirectory(), fileName);
         fileName = fileName.Split(new String[] { FILE_PATH_NAME_SAPERATOR }, StringSplitOptions.RemoveEmptyEntries)[1];
         if (!IsInsideFolder(GetTempFileDataDirectory(), fullFilePath))
            throw new FileNotFoundException("File not found.", fileName);
         byte[] fileContentsArray;
         using (FileStream fs = File.OpenRead(fullFilePath))
            fileContentsArray = StreamToBytes(fs);
         return new FileData(fileName, fileContentsArray);
      }

      internal static String GetTempFileDataDirectory()
      {
         // All lookups resolve against this temp path.
         return System.IO.Path.GetTempPath();
      }

      private static bool IsInsideFolder(String folder, String path)
      {
         String root = Path.GetFullPath(folder);
         if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            root += Path.DirectorySeparatorChar;
         return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
      }


      /// <summary>
      /// Loads the file bytes into Contents for path-backed instances; other FileData and an empty
      /// path are left unchanged.
      /// </summary>
      public static void ConvertToClient(this FileData fd)
      {
         if (fd is FileDataWithReferencePath)
         {
            FileDataWithReferencePath fdp = fd as FileDataWithReferencePath;
            if (!string.IsNullOrEmpty(fdp.FilePath))
               fdp.Contents = File.ReadAllBytes(fdp.FilePath);
         }
      }

   }
}
