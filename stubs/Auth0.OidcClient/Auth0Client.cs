// Stand-in for Auth0.OidcClient on a machine with no sign-in service: the sign-in "page" at once
// signs in the user of the settings SIGNIN_USER_EMAIL, SIGNIN_USER_GIVEN_NAME and
// SIGNIN_USER_FAMILY_NAME, and the client's own token endpoint, reached through the client's
// back-channel handler as the real one is, issues JWTs for the configured client: an identity
// token carrying the user's claims, an access token for the requested audience, and a refresh
// token that works until it is used or the user signs out, kept in a file under the app's data
// folder (APP_DATA_DIR) so that it outlives the app.
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.Client;
using IdentityModel.OidcClient.Browser;
using Microsoft.IdentityModel.Tokens;

namespace Auth0.OidcClient
{
	public class Auth0ClientOptions
	{
		public string Domain { get; set; }
		public string ClientId { get; set; }
		public string Scope { get; set; }
		public HttpMessageHandler BackchannelHandler { get; set; }
	}

	public class LoginResult
	{
		public bool IsError => Error != null;
		public string Error { get; set; }
		public string AccessToken { get; set; }
		public DateTimeOffset AccessTokenExpiration { get; set; }
		public string IdentityToken { get; set; }
		public string RefreshToken { get; set; }
	}

	public class RefreshTokenResult : LoginResult { }

	public class Auth0Client
	{
		static readonly object gate = new object();
		static readonly SymmetricSecurityKey signingKey = new SymmetricSecurityKey(Guid.NewGuid().ToByteArray().Concat(Guid.NewGuid().ToByteArray()).ToArray());
		static readonly TimeSpan lifetime = TimeSpan.FromHours(1);
		readonly Auth0ClientOptions options;

		public Auth0Client(Auth0ClientOptions options) => this.options = options;

		public Auth0Client(Auth0ClientOptions options, Android.App.Activity activity) : this(options) { }

		/// <summary>
		/// Issues the tokens at once, with no browser, and reads only the audience from
		/// extraParameters. Auth0.OidcClient instead opens the sign-in page in a browser.
		/// </summary>
		public Task<LoginResult> LoginAsync(object extraParameters = null, CancellationToken cancellationToken = default)
		{
			cancellationToken.ThrowIfCancellationRequested();
			var tokens = Issue(options.ClientId, Parameter(extraParameters, "audience"));
			return Task.FromResult(new LoginResult { AccessToken = tokens.Access, IdentityToken = tokens.Identity, RefreshToken = tokens.Refresh, AccessTokenExpiration = DateTimeOffset.UtcNow + lifetime });
		}

		public async Task<RefreshTokenResult> RefreshTokenAsync(string refreshToken, object extraParameters = null, CancellationToken cancellationToken = default)
		{
			// With no back-channel handler, or one with no inner handler, the request ends at the
			// in-process TokenEndpoint. Auth0.OidcClient instead sends it on to the Auth0 domain's
			// token endpoint.
			var handler = options.BackchannelHandler ?? new TokenEndpoint();
			if (handler is DelegatingHandler delegating && delegating.InnerHandler == null) delegating.InnerHandler = new TokenEndpoint();
			using var client = new HttpClient(handler, false);
			var request = new RefreshTokenRequest { Address = $"https://{options.Domain}/oauth/token", ClientId = options.ClientId, ClientCredentialStyle = ClientCredentialStyle.PostBody, RefreshToken = refreshToken };
			foreach (var property in extraParameters?.GetType().GetProperties() ?? new System.Reflection.PropertyInfo[0])
				request.Parameters.Add(property.Name, property.GetValue(extraParameters)?.ToString());
			var response = await client.RequestRefreshTokenAsync(request, cancellationToken);
			if (response.IsError) return new RefreshTokenResult { Error = response.Error ?? "token_error" };
			return new RefreshTokenResult
			{
				AccessToken = response.AccessToken,
				IdentityToken = response.IdentityToken,
				RefreshToken = response.RefreshToken,
				AccessTokenExpiration = DateTimeOffset.UtcNow.AddSeconds(response.ExpiresIn)
			};
		}

		/// <summary>Signs the user out: every refresh token issued here stops working.</summary>
		public Task<BrowserResultType> LogoutAsync(bool federated = false, object extraParameters = null, CancellationToken cancellationToken = default)
		{
			// No browser opens and federated is ignored; Auth0.OidcClient's logout goes through
			// the browser.
			cancellationToken.ThrowIfCancellationRequested();
			RefreshTokens(tokens => tokens.Clear());
			return Task.FromResult(BrowserResultType.Success);
		}

		/// <summary>Changes the live refresh tokens (token: client id, audience), kept in their file.</summary>
		static void RefreshTokens(Action<Dictionary<string, string[]>> change)
		{
			lock (gate)
			{
				var file = Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, ".sign-in", "refresh-tokens.json");
				var tokens = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file)) : new Dictionary<string, string[]>();
				change(tokens);
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				File.WriteAllText(file, JsonSerializer.Serialize(tokens));
			}
		}

		static string Parameter(object parameters, string name) => parameters?.GetType().GetProperty(name)?.GetValue(parameters)?.ToString();

		static string Setting(string name, string defaultValue) => Environment.GetEnvironmentVariable(name) is string value && value.Trim().Length > 0 ? value : defaultValue;

		static (string Access, string Identity, string Refresh) Issue(string clientId, string audience)
		{
			var email = Setting("SIGNIN_USER_EMAIL", "engineer@example.com");
			var now = DateTime.UtcNow;
			var credentials = new SigningCredentials(signingKey, SecurityAlgorithms.HmacSha256);
			var handler = new JwtSecurityTokenHandler();
			var identity = new JwtSecurityToken("https://sign-in.stand-in/", clientId, new[]
			{
				new Claim("sub", "auth0|" + email),
				new Claim("jti", Guid.NewGuid().ToString()),
				new Claim(ClaimTypes.NameIdentifier, "auth0|" + email),
				new Claim(ClaimTypes.Email, email),
				new Claim(ClaimTypes.GivenName, Setting("SIGNIN_USER_GIVEN_NAME", "Test")),
				new Claim(ClaimTypes.Surname, Setting("SIGNIN_USER_FAMILY_NAME", "Engineer")),
				new Claim("https://dorrevia.com/identity_id", email)
			}, now, now + lifetime, credentials);
			var access = new JwtSecurityToken("https://sign-in.stand-in/", audience ?? clientId, new[] { new Claim("sub", "auth0|" + email), new Claim("jti", Guid.NewGuid().ToString()), new Claim("azp", clientId ?? "") }, now, now + lifetime, credentials);
			var refresh = Guid.NewGuid().ToString("N");
			RefreshTokens(tokens => tokens[refresh] = new[] { clientId, audience });
			return (handler.WriteToken(access), handler.WriteToken(identity), refresh);
		}

		/// <summary>The token endpoint: a refresh_token grant with a live refresh token gets new tokens, the old refresh token is spent.</summary>
		class TokenEndpoint : HttpMessageHandler
		{
			protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
			{
				var form = (await request.Content.ReadAsStringAsync(cancellationToken)).Split('&', StringSplitOptions.RemoveEmptyEntries)
					.Select(x => x.Split('=', 2)).ToDictionary(x => WebUtility.UrlDecode(x[0]), x => WebUtility.UrlDecode(x.ElementAtOrDefault(1) ?? ""));
				form.TryGetValue("client_id", out var clientId);
				string[] granted = null;
				if (form.GetValueOrDefault("grant_type") == "refresh_token") RefreshTokens(tokens => tokens.Remove(form.GetValueOrDefault("refresh_token") ?? "", out granted));
				if (granted == null || granted[0] != clientId)
					return Json(HttpStatusCode.BadRequest, "{\"error\":\"invalid_grant\"}");
				var tokens = Issue(clientId, form.GetValueOrDefault("audience") ?? granted[1]);
				return Json(HttpStatusCode.OK, $"{{\"access_token\":\"{tokens.Access}\",\"id_token\":\"{tokens.Identity}\",\"refresh_token\":\"{tokens.Refresh}\",\"token_type\":\"Bearer\",\"expires_in\":{(int)lifetime.TotalSeconds},\"scope\":\"{form.GetValueOrDefault("scope")}\"}}");
			}

			static HttpResponseMessage Json(HttpStatusCode status, string body) => new HttpResponseMessage(status) { Content = new StringContent(body, Encoding.UTF8, "application/json") };
		}
	}
}
