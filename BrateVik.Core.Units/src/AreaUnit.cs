namespace BrateVik.Core.Units
{
    /// <summary>
    /// Append new members at the end so existing numeric values are kept.
    /// </summary>
    public enum AreaUnit
    {
        SqrM,//M2
        SqrFt//F2

    }
}
