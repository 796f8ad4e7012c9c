/*
 * A CacheProvider of JObject with only a synchronous load function and no timeout, so
 * GetCacheAsync throws.
 */
using Newtonsoft.Json.Linq;
using System;

namespace BrateVik.Mobile.Core.Providers
{
    public class JObjectCacheProvider : CacheProvider<JObject>
    {
        public JObjectCacheProvider(Func<JObject> loanFunction)
            : base(loanFunction)
        {
        }
    }
}
