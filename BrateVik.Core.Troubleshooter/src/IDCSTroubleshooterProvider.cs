/*
 * Declares an asynchronous lookup of a troubleshooter item by URL and a check for whether such an
 * item exists.
 */
using BrateVik.Core.Troubleshooter.Models.Dto;
using System.Threading.Tasks;

namespace BrateVik.Core.Troubleshooter
{
    public interface IDCSTroubleshooterProvider
    {
        Task<TroubleshooterItemDto> GetItem(string url, string culture = default, bool includeChildren = false, string pthPath = default);

        Task<bool> ItemExists(string url, string pth = default);
    }
}
