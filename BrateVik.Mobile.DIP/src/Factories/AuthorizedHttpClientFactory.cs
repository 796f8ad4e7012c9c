/*
 * Each call returns a new HttpClient whose requests pass through a new AuthHttpClientHandler.
 */
using System.Net.Http;
using BrateVik.Mobile.DIP.Handlers;

namespace BrateVik.Mobile.DIP.Factories
{
    public class AuthorizedHttpClientFactory
    {
        public static HttpClient GetHttpClient()
        {
            return new HttpClient(new AuthHttpClientHandler());
        }
    }
}
