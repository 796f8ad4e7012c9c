/*
 * Thin guards around file-system calls, so callers can delete or create without checking for
 * existence first.
 */
using System.IO;

namespace BrateVik.Mobile.Core.Helpers
{
    public class IOHelper
    {
        public static void DeleteDirectoryIfExists(string directory)
        {
            if (Directory.Exists(directory))
            {
                // Passing true deletes the directory together with all of its files and
                // subdirectories.
                Directory.Delete(directory, true);
            }
        }

        public static void CreateDirectoryIfNotExists(string directory)
        {
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }

        public static void MoveDirectory(string sourceDirName, string destDirName)
        {
            // Not guarded: Directory.Move throws if the destination already exists or the source
            // is missing.
            Directory.Move(sourceDirName, destDirName);
        }

        public static void DeleteFileIfExists(string fileName)
        {
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }
    }
}
