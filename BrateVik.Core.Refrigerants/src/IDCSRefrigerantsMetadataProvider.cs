/*
 * Contract for refrigerant metadata keyed by fluid id, read as a dictionary or by indexer. An
 * event carries the updated dictionary.
 */
using BrateVik.Core.Refrigerants.Models;
using System;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants
{
    public interface IDCSRefrigerantsMetadataProvider
    {
        Dictionary<string, MetadataModel> Metadata { get; }
        MetadataModel this[string fluidId] { get; }

        event EventHandler<Dictionary<string, MetadataModel>> OnUpdate;
    }
}
