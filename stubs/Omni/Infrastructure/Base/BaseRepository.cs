// Stand-in for the maker's client framework: the JSON-over-HTTP call every repository makes to the commerce service.
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MelriVik.Omni.Domain.DataModel.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelriVik.Omni.Infrastructure.Data.Omniservice.Base
{
    public abstract class BaseRepository
    {
        public const string KeyHeader = "LSRETAILKEY";

        // One client for the whole app; the time limit is set per call, so it follows
        // ConfigStatic.Timeout even after the first call.
        private static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        private static readonly JsonSerializerSettings readSettings = new JsonSerializerSettings
        {
            // A null in the answer keeps the object's default (e.g. an empty list).
            NullValueHandling = NullValueHandling.Ignore
        };

        /// <summary>
        /// Posts the parameters as a JSON object (its property names are the names the service
        /// reads) to ConfigStatic.Url + "/" + methodName and returns the JSON answer as T. Blocks
        /// until the answer arrives. A service error is thrown as LSOmniException with the
        /// service's status code; a service that cannot be reached, as LSOmniException with
        /// StatusCode.CommunicationFailure.
        /// </summary>
        protected T PostData<T>(object parameters, string methodName)
        {
            string url = (ConfigStatic.Url ?? string.Empty).TrimEnd('/') + "/" + methodName;
            string body = JsonConvert.SerializeObject(parameters ?? new object());

            int timeout = ConfigStatic.Timeout > 0 ? ConfigStatic.Timeout : ConfigStatic.DefaultTimeout;
            HttpResponseMessage response;
            string answer;
            try
            {
                using (var request = new HttpRequestMessage(HttpMethod.Post, url))
                using (var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(timeout)))
                {
                    request.Content = new StringContent(body, Encoding.UTF8, "application/json");
                    request.Headers.TryAddWithoutValidation(KeyHeader, ConfigStatic.LsKey ?? string.Empty);
                    response = client.Send(request, cancel.Token);
                    answer = response.Content.ReadAsStringAsync(cancel.Token).GetAwaiter().GetResult();
                }
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is OperationCanceledException
                || ex is InvalidOperationException || ex is UriFormatException || ex is NotSupportedException)
            {
                throw new LSOmniException(StatusCode.CommunicationFailure,
                    string.Format("The service at {0} could not be reached: {1}", url, ex.Message), ex);
            }

            using (response)
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw ReadError(response, answer);
                }
            }

            if (string.IsNullOrWhiteSpace(answer))
            {
                return default(T);
            }

            return JsonConvert.DeserializeObject<T>(answer, readSettings);
        }

        /// <summary>
        /// Reads an error answer {"StatusCode":"ObjectNotFound","Message":"..."}. An unknown or
        /// missing status code gives StatusCode.Error; a body that is not such an object gives
        /// the HTTP status as the message.
        /// </summary>
        private static LSOmniException ReadError(HttpResponseMessage response, string answer)
        {
            var statusCode = StatusCode.Error;
            string message = null;
            try
            {
                var error = JObject.Parse(answer);
                var code = error.Value<string>("StatusCode");
                if (!string.IsNullOrEmpty(code) && Enum.TryParse(code, true, out StatusCode parsed)
                    && Enum.IsDefined(typeof(StatusCode), parsed))
                {
                    statusCode = parsed;
                }
                message = error.Value<string>("Message");
            }
            catch (Exception)
            {
                // Not a JSON error object; the HTTP status says what happened.
            }

            if (string.IsNullOrEmpty(message))
            {
                message = string.Format("The service answered {0} {1}", (int)response.StatusCode, response.ReasonPhrase);
            }

            return new LSOmniException(statusCode, message);
        }
    }
}
