/*
 * Marks a method as an HTTP route with an endpoint and its accepted verbs. With no verbs given it
 * accepts GET only. Otherwise each string becomes its own HttpMethod, so "get", "post" yields two.
 */
using System;
using System.Linq;
using System.Net.Http;

namespace BrateVik.Mobile.Core.Handlers.Http
{
    [AttributeUsage(AttributeTargets.Method)]
    public class RouteAttribute : System.Attribute
    {
        public string Endpoint { get; private set; }
        public HttpMethod[] Methods { get; private set; }

        public RouteAttribute(string endpoint, params string[] methods)
        {
            this.Endpoint = endpoint;
            if (methods is null || methods.Length < 1) this.Methods = new[] { HttpMethod.Get };
            else this.Methods = methods.Select(x => new HttpMethod(x)).ToArray();
        }
    }
}
