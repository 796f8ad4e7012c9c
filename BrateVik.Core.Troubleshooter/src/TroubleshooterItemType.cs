/*
 * Kinds of troubleshooter item, parsed from the stored Type text, with unparsable text mapped to
 * Unknown.
 */
namespace BrateVik.Core.Troubleshooter
{
    public enum TroubleshooterItemType
    {
        Unknown = 0,
        SystemAreas = 1,
        SystemArea = 2,
        SystemPart = 3,
        Symptom = 4,
        Cause = 5,
        CauseCategory = 6,
        SymptomCategory = 7
    }
}
