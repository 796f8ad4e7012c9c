/*
 * Declares an availability check and a path lookup for legacy test photos.
 */
namespace TelvoNix.MagneticTool.Legacy;

public interface ILegacyTestPhotosExportService
{
    bool IsLegacyPhotosAvailable();
    string GetLegacyPhotosFilePath();
}
