/*
 * Declares an async source of valve, old-ref and new-ref options, each narrowed by earlier
 * choices, and of full entries filtered by any of those ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrateVik.Core.LowGWP.Models;

namespace BrateVik.Core.LowGWP
{
    public interface IDCSLowGwpProvider
    {
        Task<Dictionary<string, LowGwpOption>> GetValves();
        Task<Dictionary<string, LowGwpOption>> GetOldRefs(string valveId);
        Task<Dictionary<string, LowGwpOption>> GetNewRefs(string valveId, string oldRefId);

        Task<LowGwpEntry[]> GetData(string valveId = null, string oldRefId = null, string newRefId = null);
    }
}
