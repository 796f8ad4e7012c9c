/*
 * Adds nothing to UIOptionModel of string; it only names the option type these queries return.
 */
using BrateVik.Core.Models.UI;

namespace BrateVik.Core.LowGWP.Models
{
    public class LowGwpOption : UIOptionModel<string>
    {

    }
}
