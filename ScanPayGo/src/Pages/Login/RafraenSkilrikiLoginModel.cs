/*
 * Signs a member in by phone number through a chain of HTTP calls to the server at
 * AppSetup.AudkenniBaseUrl, then logs them into the loyalty backend with the identity that chain
 * returns. AudkenniStep1 starts the chain, and each step calls the next only when its own request
 * succeeds, so control runs from step 1 to step 6 and then into Login; most failures set IsLoading
 * to false and stop the chain. The steps share results through the stepNcontent fields and the
 * code_verifier and code_challenge fields: step 3's tokenId goes out as a cookie in steps 4 to 6,
 * and step 6's sub identifies the member. Because step 3 is async void and polls, AudkenniStep1
 * returns to its caller while sign-in is still running.
 */
using RestSharp;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MelriVik.Omni.Domain.DataModel.Base;
using MelriVik.Omni.Domain.DataModel.Base.Retail;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Login.Audkenni;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils;
using MelriVik.Omni.Domain.Services.Loyalty.MemberContacts;
using Newtonsoft.Json;
using ScanPayGo.Pages.Base;
using ScanPayGo.Routing;
using ScanPayGo.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ScanPayGo.Pages.Login
{
    public class RafraenSkilrikiLoginModel : BaseModel
    {
        MemberContactService memberContactService;
        private bool isLoading;

        /// <summary>
        /// Parsed server replies kept between steps: step1content is filled in and re-sent as step
        /// 2's body, step3content.tokenId and step5content.access_token are reused by later steps,
        /// and step6content supplies sub and name to Login.
        /// </summary>
        MelriVik.Omni.Domain.DataModel.ScanPayGo.Login.Audkenni.Step1CallBack.Root step1content = new MelriVik.Omni.Domain.DataModel.ScanPayGo.Login.Audkenni.Step1CallBack.Root();
        MelriVik.Omni.Domain.DataModel.ScanPayGo.Login.Audkenni.Step2CallBack.Root step2content = new MelriVik.Omni.Domain.DataModel.ScanPayGo.Login.Audkenni.Step2CallBack.Root();
        MelriVik.Omni.Domain.DataModel.ScanPayGo.Login.Audkenni.Step3CallBack.Root step3content = new MelriVik.Omni.Domain.DataModel.ScanPayGo.Login.Audkenni.Step3CallBack.Root();
        MelriVik.Omni.Domain.DataModel.ScanPayGo.Login.Audkenni.Step5CallBack.Root step5content = new MelriVik.Omni.Domain.DataModel.ScanPayGo.Login.Audkenni.Step5CallBack.Root();
        MelriVik.Omni.Domain.DataModel.ScanPayGo.Login.Audkenni.Step6CallBack.Root step6content = new MelriVik.Omni.Domain.DataModel.ScanPayGo.Login.Audkenni.Step6CallBack.Root();

        /// <summary>
        /// PKCE pair set by CreateCodeVerifierAndCodeChallenge. The challenge goes out in step 4
        /// and the verifier that produced it must go with step 5, so both must come from the same
        /// call.
        /// </summary>
        private string code_verifier="";
        private string code_challenge="";

        /// <summary>
        /// Entered by the user, sent in callback slot 2 of step 1, and passed to the sign-up page
        /// when no member matches.
        /// </summary>
        private string phoneNumber="";
        public string PhoneNumber
        {
            set
            {
                phoneNumber = value;
                NotifyPropertyChanged("PhoneNumber");
            }
            get { return phoneNumber; }
        }


        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                isLoading = value;
                NotifyPropertyChanged("IsLoading");
            }
        }
        public RafraenSkilrikiLoginModel()
        {
            memberContactService = new MemberContactService();
        }

        /// <summary>
        /// Opens an authentication session with an empty JSON object as the body, and the server
        /// answers with an authId and a list of callbacks to fill in. The callbacks are filled by
        /// position, so the reply must hold at least seven of them, each with at least one input,
        /// in the order used here.
        /// </summary>
        public void AudkenniStep1()
        {
            // Set here and left true through the whole chain until a step fails or step 6
            // finishes.
            IsLoading = true;
            var client = new RestClient(ScanPayGoAppData.AppSetup.AudkenniBaseUrl + ":443/sso/json/realms/root/realms/audkenni/authenticate?authIndexType=service&authIndexValue=api_v100");
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);
            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("Accept-API-Version", "resource=2.0,protocol=1.0");
            request.AddParameter("application/json", "{}", ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);




            if (response.IsSuccessful)
            {
                MelriVik.Omni.Domain.DataModel.ScanPayGo.Login.Audkenni.Step1CallBack.Root step1rootcontent = JsonConvert.DeserializeObject<MelriVik.Omni.Domain.DataModel.ScanPayGo.Login.Audkenni.Step1CallBack.Root>(response.Content);
                step1content.authId = step1rootcontent.authId;
                step1content.callbacks = step1rootcontent.callbacks;
                // Slot 0 takes the client id, 2 the phone number, 3 the text shown to the user, 4
                // the string "false" and 6 the number 0; slots 1 and 5 are sent empty.
                step1content.callbacks[0].input[0].value = ScanPayGoAppData.AppSetup.AudkenniClientID;
                step1content.callbacks[1].input[0].value = "";
                step1content.callbacks[2].input[0].value = PhoneNumber;
                step1content.callbacks[3].input[0].value = ScanPayGoAppData.AppSetup.AudkenniMessageToUser;
                step1content.callbacks[4].input[0].value = "false";
                step1content.callbacks[5].input[0].value = "";
                step1content.callbacks[6].input[0].value = 0;

                // The authId and the filled callbacks, serialized together, become the whole body
                // of step 2.
                string authIDStep1 = JsonConvert.SerializeObject(step1content);
                AudkenniStep2(authIDStep1);
            }
            else
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Submits the filled callbacks. The reply is not parsed here; it is handed whole to step
        /// 3, where it becomes the request body.
        /// </summary>
        void AudkenniStep2(string authIDStep1)
        {
            var client = new RestClient(ScanPayGoAppData.AppSetup.AudkenniBaseUrl + ":443/sso/json/realms/root/realms/audkenni/authenticate?authIndexType=service&authIndexValue=api_v100");
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);
            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("Accept-API-Version", "resource=2.0,protocol=1.0");
            request.AddHeader("Cookie", "audssossolb=03; audsso=AUDSSO_SESSION_COOKIE");
            request.AddParameter("application/json", authIDStep1, ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);

            if (response.IsSuccessful)
            {
                AudkenniStep3(response);
            }
            else
            {
                IsLoading = false;
            }




        }

        /// <summary>
        /// Polls until a reply carries a non-empty tokenId. Every round re-posts step 2's reply
        /// body unchanged, then waits 3 seconds before checking. For example, a token that arrives
        /// on the third round costs about 9 seconds of waiting plus three request times. The first
        /// await hands control back, so the synchronous calls above it return while polling goes
        /// on.
        /// </summary>
        async void AudkenniStep3(IRestResponse responseStep2)
        {
            bool runStep3 = true;
            while (runStep3)
            {
                var client = new RestClient(ScanPayGoAppData.AppSetup.AudkenniBaseUrl + ":443/sso/json/realms/root/realms/audkenni/authenticate");
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("Accept-API-Version", "resource=2.0,protocol=1.0");
                request.AddHeader("Cookie", "audssossolb=03; audsso=AUDSSO_SESSION_COOKIE");
                request.AddParameter("application/json", responseStep2.Content, ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);
                // Declined on the phone, or no longer waited for: the log-in ends.
                if (!response.IsSuccessful)
                {
                    IsLoading = false;
                    return;
                }

                // Replaced each round, so only the latest reply is kept, and its tokenId is what
                // steps 4 to 6 use.
                step3content = JsonConvert.DeserializeObject<MelriVik.Omni.Domain.DataModel.ScanPayGo.Login.Audkenni.Step3CallBack.Root>(response.Content);

                // The delay also runs on the round that brings the token, so a success always
                // costs at least 3 seconds.
                await Task.Delay(3000);

                if (!string.IsNullOrEmpty(step3content.tokenId))
                {
                    runStep3 = false;
                }

            }
            // The challenge must exist before step 4 builds its URL, and the verifier must stay
            // unchanged until step 5 sends it.
            CreateCodeVerifierAndCodeChallenge();
            AudkenniStep4();
        }
        /// <summary>
        /// Makes the verifier from 32 random bytes and the challenge from the SHA-256 of the
        /// verifier's UTF-8 text, both in base64url without padding. For example, 32 bytes encode
        /// to 44 base64 characters ending in one '=', so the verifier has 43 characters; the
        /// 32-byte hash likewise gives a 43-character challenge.
        /// </summary>
        void CreateCodeVerifierAndCodeChallenge()
        {

            var rng = System.Security.Cryptography.RandomNumberGenerator.Create();
            var bytes = new byte[32];
            rng.GetBytes(bytes);
            // Swapping '+' for '-' and '/' for '_' and dropping '=' make the text URL-safe, which
            // matters because the challenge is put into the query string without further encoding.
            code_verifier = Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            code_challenge = string.Empty;
            using (var sha256 = System.Security.Cryptography.SHA256.Create())
            {
                var codeVerifier = Encoding.UTF8.GetBytes(code_verifier);
                var hash = sha256.ComputeHash(codeVerifier);
                code_challenge = Convert.ToBase64String(hash)
                    .TrimEnd('=')
                    .Replace('+', '-')
                    .Replace('/', '_');
            }
        }

        /// <summary>
        /// Asks the authorize endpoint for a code, showing the session through tokenId in the
        /// Cookie header and binding the request to the challenge with method S256. The code is
        /// read from the code query parameter of the response's Location header. A send error, a
        /// response without headers or one without a Location ends the sign-in.
        /// </summary>
        async void AudkenniStep4()
        {
            string url = ScanPayGoAppData.AppSetup.AudkenniBaseUrl + ":443/sso/oauth2/realms/root/realms/audkenni/authorize?service=api_v100&client_id=" + ScanPayGoAppData.AppSetup.AudkenniClientID + "&response_type=code&scope=openid profile signature&code_challenge=" + code_challenge + "&code_challenge_method=S256&state=123abc&redirect_uri=" + ScanPayGoAppData.AppSetup.AudkenniRedirectUrl;
            var httpHandler = new System.Net.Http.HttpClientHandler();
            // With cookie handling turned off, the handler sends the hand-written Cookie header
            // below as it stands.
            httpHandler.UseCookies = false;
            using (var httpClient = new System.Net.Http.HttpClient(httpHandler))
            {
                using (var request = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), url))
                {
                    request.Headers.TryAddWithoutValidation("Cookie", "audsso=" + step3content.tokenId + "; audssossolb=03; audsso=" + step3content.tokenId);
                    request.Content = new System.Net.Http.StringContent("");
                    request.Content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");

                    System.Net.Http.HttpResponseMessage response;
                    try
                    {
                        response = await httpClient.SendAsync(request);
                    }
                    catch (Exception)
                    {
                        IsLoading = false;
                        return;
                    }

                    if (response.Headers != null)
                    {
                        if (!string.IsNullOrEmpty(response.Headers.Location?.OriginalString))
                        {
                            Uri myUri = new Uri(response.Headers.Location.OriginalString, UriKind.Absolute);
                            // If the Location has no code parameter, Get returns null and step 5
                            // is called with a null code.
                            string code = System.Web.HttpUtility.ParseQueryString(myUri.Query).Get("code");
                            AudkenniStep5(code);
                        }
                        else
                        {
                            IsLoading = false;
                        }
                    }
                    else
                    {
                        IsLoading = false;
                    }
                }
            }
        }

        /// <summary>
        /// Trades the code for tokens, sending the verifier whose hash was step 4's challenge so
        /// the server can check that the two match. The fields are sent as form parameters because
        /// the request has no other body.
        /// </summary>
        void AudkenniStep5(string code)
        {
            var client = new RestClient(ScanPayGoAppData.AppSetup.AudkenniBaseUrl + ":443/sso/oauth2/realms/root/realms/audkenni/access_token");
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            request.AddHeader("Cookie", "audssossolb=03; audsso=" + step3content.tokenId);
            request.AddParameter("grant_type", "authorization_code");
            request.AddParameter("client_id", ScanPayGoAppData.AppSetup.AudkenniClientID);
            request.AddParameter("redirect_uri", ScanPayGoAppData.AppSetup.AudkenniRedirectUrl);
            request.AddParameter("code_verifier", code_verifier);
            request.AddParameter("code", code);
            request.AddParameter("client_secret", ScanPayGoAppData.AppSetup.AudkenniSecret);
            IRestResponse response = client.Execute(request);
            if (!response.IsSuccessful)
            {
                IsLoading = false;
                return;
            }
            response.Cookies.Clear();
            // Its access_token becomes the Bearer token of step 6.
            step5content = JsonConvert.DeserializeObject<MelriVik.Omni.Domain.DataModel.ScanPayGo.Login.Audkenni.Step5CallBack.Root>(response.Content);


            AudkenniStep6();
        }

        /// <summary>
        /// Fetches the member's profile with the access token. The sub and name in this reply feed
        /// Login and the sign-up page. IsLoading is cleared here and set again at once by Login.
        /// </summary>
        async void AudkenniStep6()
        {
            var client = new RestClient(ScanPayGoAppData.AppSetup.AudkenniBaseUrl + ":443/sso/oauth2/realms/root/realms/audkenni/userinfo");
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            request.AddHeader("Authorization", "Bearer " + step5content.access_token);
            request.AddHeader("Cookie", "audssossolb=03; audsso=" + step3content.tokenId);
            IRestResponse response = client.Execute(request);

            step6content = JsonConvert.DeserializeObject<MelriVik.Omni.Domain.DataModel.ScanPayGo.Login.Audkenni.Step6CallBack.Root>(response.Content);

            IsLoading = false;
            await Login();
        }

        




        /// <summary>
        /// Looks up the member by step 6's sub under the authenticator name "Audkenni". On a match
        /// it stores the account, points the basket at the first card, closes this page and saves
        /// that card id as user_Token. An account with no cards makes First throw, and the general
        /// catch reports it. ObjectNotFound offers sign-up instead; true is returned only on a
        /// match, and finally still runs on that early return.
        /// </summary>
        public async Task<bool> Login()
        {
            IsLoading = true;

            try
            {
                var account = await memberContactService.SocialLogonAsync(new MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Members.MemberRepository(), "Audkenni", step6content.sub);
                if (account != null)
                {
                    AppData.UserLoggedOn = account;
                    AppData.Basket.CardId = AppData.UserLoggedOn.Cards.First().Id;
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAsync();
                    await SecureStorage.SetAsync("user_Token", account.Cards?.FirstOrDefault()?.Id);
                    return true;
                }

                //Unlikely, but just in case
                return false;
            }
            catch (LSOmniException ex)
            {
                if (ex.StatusCode == MelriVik.Omni.Domain.DataModel.Base.StatusCode.ObjectNotFound)
                {
                    // The prompt is posted to the main thread and not awaited, so Login returns
                    // false and finally clears IsLoading before the user answers.
                    Xamarin.Forms.Application.Current.Dispatcher.BeginInvokeOnMainThread(async () =>
                    {
                        bool answer = await App.Current.MainPage.DisplayAlert(Strings.AppResources.LoginPage_AccountNotFound, Strings.AppResources.LoginPage_CreateAccountQuestion, Strings.AppResources.App_Yes, Strings.AppResources.App_No);
                        if (answer)
                        {
                            // The sign-up page arguments are, in order: the authenticator, the
                            // sub, an empty email, the name with trailing spaces trimmed, and the
                            // phone number.
                            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.SocialLoginInfoPage, new string[] { "Audkenni", step6content.sub, string.Empty, step6content.name.TrimEnd(), PhoneNumber }));
                        }
                    });
                }
                else
                {
                    HandleUiException(ex, Strings.AppResources.Error_Title, Strings.AppResources.Error_CreateAccountMessage);
                }
            }
            catch (Exception ex)
            {
                HandleUiException(ex, Strings.AppResources.Error_Title, Strings.AppResources.Error_CreateAccountMessage);
            }
            finally
            {
                IsLoading = false;
            }

            return false;
        }
    }
}
