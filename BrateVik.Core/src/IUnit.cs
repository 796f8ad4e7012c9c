/*
 * Converts values to and from the SI base unit and exposes metadata and a UI option form.
 */
using System.Collections.Generic;
using BrateVik.Core.Models.UI;

namespace BrateVik.Core
{
    public interface IUnit {
        double FromSI(double valInSIUnit);
        double ToSI(double val);

        Dictionary<string, object> Metadata { get; }
        UIOptionModel ToUIOption();
    }
}
