/*
 * Extracts zip archives into a directory, either from a file path or from an open stream.
 */
using System.IO;
using System.IO.Compression;

namespace BrateVik.Mobile.Core.Helpers
{
    public class ZipHelper
    {
        public static void ExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName)
        {
            ZipFile.ExtractToDirectory(sourceArchiveFileName, destinationDirectoryName);
        }

        public static void ExtractToDirectory(Stream sourceArchive, string destinationDirectoryName, bool cleanDestinationDirectory = true)
        {
            // Clearing the directory first matters because extraction throws if a file it would
            // write already exists.
            if (cleanDestinationDirectory)
            {
                IOHelper.DeleteDirectoryIfExists(destinationDirectoryName);
            }

            // ZipArchive is created without leaveOpen, so disposing it also closes the caller's
            // stream.
            using (var zip = new ZipArchive(sourceArchive, ZipArchiveMode.Read))
            {
                zip.ExtractToDirectory(destinationDirectoryName);
            }
        }
    }
}
