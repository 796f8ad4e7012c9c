/*
 * HTTP handler for the basket scope, whose client comes from an optional static factory set
 * through Configure.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;

using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace TelvoNix.Basket.Handlers;

[HandlerAttribute("http", BasketModule.Scope)]
public class BasketHttpHandler : HttptHandler
{
    private HttpClient? _client;

    public static void Configure(Func<HttpClient> httpClientFactory)
        => HttpClientFactory = httpClientFactory;
    public static Func<HttpClient>? HttpClientFactory { get; private set; }

    /// <summary>
    /// Made once per handler on first use, so a later Configure call leaves an existing client
    /// unchanged; with no factory set, a plain HttpClient is created.
    /// </summary>
    protected override HttpClient HttpClient => _client ??= HttpClientFactory is null ? new HttpClient() : HttpClientFactory();

    public override EmbeddedResourceProvider Providers => BasketModule.Providers;

    public override string Scope => BasketModule.Scope;
}
