/*
 * Routes kept in insertion order; TryGetRoute takes the first whose path and method match, so an
 * earlier route shadows a later duplicate.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace BrateVik.Mobile.Core.Handlers.Http
{
    public class RouteCollection : List<Route>
    {
        public bool TryGetRoute(string path, HttpMethod method, out Route route)
        {
            route = this.FirstOrDefault(x => x.Matches(path, method));
            return route != null;
        }
    }
}
