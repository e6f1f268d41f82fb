// Stand-in for the commerce web service: the Audkenni e-ID log-on steps, answered for the phone number the app sends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Setup;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json.Linq;

namespace CommerceService
{
    /// <summary>
    /// The app calls AudkenniBaseUrl + ":443/sso/...", and the profile gives this service's own
    /// address + "/audkenni", so the steps are served under "/audkenni:443/sso". 1: authenticate
    /// with "{}" gives callbacks to fill (client id, phone number, message ...). 2: posting them
    /// back asks the phone to confirm. 3: posting that answer back gives the session tokenId.
    /// 4: authorize (session cookie, PKCE challenge) redirects to the redirect URI with a code.
    /// 5: access_token trades the code (client secret, PKCE verifier) for an access token.
    /// 6: userinfo gives the person: sub (made from the phone number) and name.
    /// </summary>
    public class Audkenni
    {
        private const string Realm = "/realms/root/realms/audkenni";
        private const string Sso = "/audkenni:443/sso";

        private readonly Commerce commerce;
        private readonly HashSet<string> started = new HashSet<string>();
        private readonly Dictionary<string, string> confirming = new Dictionary<string, string>();
        private readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        private readonly Dictionary<string, Grant> codes = new Dictionary<string, Grant>();
        private readonly Dictionary<string, string> accessTokens = new Dictionary<string, string>();

        private Audkenni(Commerce commerce)
        {
            this.commerce = commerce;
        }

        private record Grant(string Phone, string ClientId, string Challenge, string RedirectUri);

        public static void Map(WebApplication app, Commerce commerce)
        {
            var audkenni = new Audkenni(commerce);
            app.MapPost(Sso + "/json" + Realm + "/authenticate", (HttpRequest r) => audkenni.Run(r, audkenni.Authenticate));
            app.MapGet(Sso + "/oauth2" + Realm + "/authorize", (HttpRequest r) => audkenni.Run(r, audkenni.Authorize));
            app.MapPost(Sso + "/oauth2" + Realm + "/access_token", (HttpRequest r) => audkenni.Run(r, audkenni.AccessToken));
            app.MapMethods(Sso + "/oauth2" + Realm + "/userinfo", new[] { "GET", "POST" }, (HttpRequest r) => audkenni.Run(r, audkenni.UserInfo));
        }

        /// <summary>
        /// The person's id for a phone number: the same number always gives the same ten digits.
        /// </summary>
        public static string SubjectOf(string phone)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes("audkenni:" + Digits(phone)));
            return (BitConverter.ToUInt64(hash, 0) % 10_000_000_000UL).ToString("D10");
        }

        public static string Digits(string text) => new string((text ?? string.Empty).Where(char.IsDigit).ToArray());

        private async Task<IResult> Run(HttpRequest request, Func<HttpRequest, string, IResult> step)
        {
            string body = await new StreamReader(request.Body, Encoding.UTF8).ReadToEndAsync();
            lock (commerce)
            {
                return step(request, body);
            }
        }

        private static string NewToken() => Guid.NewGuid().ToString("N");

        private static IResult Refused(string message)
            => CommerceServer.Json(new { code = 401, reason = "Unauthorized", message }, StatusCodes.Status401Unauthorized);

        private static IResult OAuthError(string error, string description, int status = StatusCodes.Status400BadRequest)
            => CommerceServer.Json(new { error, error_description = description }, status);

        private static object Callback(int id, string type, string prompt, object value)
            => new { type, output = new[] { new { name = "prompt", value = (object)prompt } }, input = new[] { new { name = "IDToken" + (id + 1), value } }, _id = id };

        private IResult Authenticate(HttpRequest request, string body)
        {
            var json = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
            string authId = (string)json["authId"];
            if (string.IsNullOrEmpty(authId))
            {
                authId = NewToken();
                started.Add(authId);
                return CommerceServer.Json(new
                {
                    authId,
                    callbacks = new[]
                    {
                        Callback(0, "NameCallback", "Client id", ""),
                        Callback(1, "NameCallback", "Related party", ""),
                        Callback(2, "NameCallback", "Phone number", ""),
                        Callback(3, "NameCallback", "Message to user", ""),
                        Callback(4, "NameCallback", "Show verification code", ""),
                        Callback(5, "NameCallback", "Hash", ""),
                        Callback(6, "ChoiceCallback", "Authentication method", 0)
                    }
                });
            }

            if (started.Remove(authId))
            {
                string Input(int i) => json["callbacks"]?[i]?["input"]?[0]?["value"]?.ToString();
                if (Input(0) != commerce.Flag(FeatureFlagsEnum.AudkenniClientID))
                {
                    return Refused("The client id " + Input(0) + " is not known");
                }

                string phone = Digits(Input(2));
                if (phone.Length < 7)
                {
                    return Refused("The phone number " + Input(2) + " is not valid");
                }

                string next = NewToken();
                confirming.Add(next, phone);
                var output = new[] { new { name = "waitTime", value = "3000" }, new { name = "message", value = "Confirm on the phone " + phone + ": " + Input(3) } };
                return CommerceServer.Json(new { authId = next, callbacks = new[] { new { type = "PollingWaitCallback", output, input = new object[0], _id = 0 } } });
            }

            // Here the first post after the phone prompt succeeds at once and gives the session,
            // so the confirmation on the phone is never awaited. The real Audkenni service answers
            // with the polling callback again until the person confirms on the phone.
            if (confirming.Remove(authId, out string confirmed))
            {
                string tokenId = NewToken();
                sessions.Add(tokenId, confirmed);
                return CommerceServer.Json(new { tokenId, successUrl = "/sso/console", realm = "/audkenni" });
            }

            return Refused("The authentication " + authId + " is not known or has ended");
        }

        private IResult Authorize(HttpRequest request, string body)
        {
            string session = request.Cookies["audsso"];
            if (session == null || !sessions.TryGetValue(session, out string phone))
            {
                return Refused("No Audkenni session: authenticate first");
            }

            var query = request.Query;
            if (query["client_id"] != commerce.Flag(FeatureFlagsEnum.AudkenniClientID))
            {
                return OAuthError("invalid_client", "The client id " + query["client_id"] + " is not known", StatusCodes.Status401Unauthorized);
            }
            if (query["response_type"] != "code" || query["code_challenge_method"] != "S256" || string.IsNullOrEmpty(query["code_challenge"]) || string.IsNullOrEmpty(query["redirect_uri"]))
            {
                return OAuthError("invalid_request", "A code request needs response_type code, an S256 code challenge and a redirect URI");
            }

            string code = NewToken();
            string redirect = query["redirect_uri"];
            codes.Add(code, new Grant(phone, query["client_id"], query["code_challenge"], redirect));
            // The app reads the code from the Location of the answer it gets. The real service
            // answers 302 over https, which HttpClient does not follow to the app's own scheme; over
            // plain http it would follow it and fail, so the same Location comes with 201 here.
            return Results.Created(redirect + (redirect.Contains('?') ? "&" : "?") + "code=" + code + "&state=" + Uri.EscapeDataString(query["state"].ToString()), (object)null);
        }

        private IResult AccessToken(HttpRequest request, string body)
        {
            var form = QueryHelpers.ParseQuery(body);
            string Field(string name) => form.TryGetValue(name, out var value) ? value.ToString() : string.Empty;
            if (Field("grant_type") != "authorization_code")
            {
                return OAuthError("unsupported_grant_type", "Only authorization_code is granted");
            }
            if (!codes.Remove(Field("code"), out Grant grant))
            {
                return OAuthError("invalid_grant", "The code is not known or has been used");
            }
            if (Field("client_id") != grant.ClientId || Field("client_secret") != commerce.Flag(FeatureFlagsEnum.AudkenniSecret))
            {
                return OAuthError("invalid_client", "The client id or secret is wrong", StatusCodes.Status401Unauthorized);
            }

            string challenge = Convert.ToBase64String(SHA256.HashData(Encoding.ASCII.GetBytes(Field("code_verifier")))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            if (Field("redirect_uri") != grant.RedirectUri || challenge != grant.Challenge)
            {
                return OAuthError("invalid_grant", "The redirect URI or the code verifier does not match the code request");
            }

            string token = NewToken();
            accessTokens.Add(token, grant.Phone);
            // This id token has alg none and an empty signature part, so nothing in it can be
            // verified. A real Audkenni id token is signed by the service.
            string idToken = Base64Url("{\"alg\":\"none\"}") + "." + Base64Url("{\"sub\":\"" + SubjectOf(grant.Phone) + "\"}") + ".";
            // The token is kept for as long as the service runs, whatever expires_in says, so
            // userinfo takes it at any later time. The real service stops taking an access token
            // once it has expired.
            return CommerceServer.Json(new { access_token = token, id_token = idToken, token_type = "Bearer", expires_in = 3600, scope = "openid profile signature" });
        }

        private IResult UserInfo(HttpRequest request, string body)
        {
            string authorization = request.Headers.Authorization.ToString();
            string token = authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? authorization.Substring(7).Trim() : string.Empty;
            if (!accessTokens.TryGetValue(token, out string phone))
            {
                return OAuthError("invalid_token", "The access token is not known", StatusCodes.Status401Unauthorized);
            }

            return CommerceServer.Json(new { sub = SubjectOf(phone), name = commerce.NameOfPhone(phone) ?? "Audkenni user " + phone, phone_number = phone });
        }

        private static string Base64Url(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
