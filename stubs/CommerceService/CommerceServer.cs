// Stand-in for the commerce web service: the web host, one endpoint per operation, and its error answers.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MelriVik.Omni.Domain.DataModel.Base;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CommerceService
{
    public static class CommerceServer
    {
        /// <summary>
        /// Where the operations are: POST ServicePath/Operation with a JSON object of parameters.
        /// </summary>
        public const string ServicePath = "/ucjson.svc";

        /// <summary>
        /// The image of every id: one transparent pixel, which the app scales to any size.
        /// </summary>
        private static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");

        /// <summary>
        /// The service on the addresses of --urls (or ASPNETCORE_URLS), with the data of the
        /// data.json beside this assembly; not started yet.
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var commerce = Commerce.Load(Path.Combine(Path.GetDirectoryName(typeof(CommerceServer).Assembly.Location), "data.json"));
            builder.Services.AddSingleton(commerce);
            var app = builder.Build();

            foreach (var operation in commerce.Operations())
            {
                var run = operation.Value;
                app.MapPost(ServicePath + "/" + operation.Key, (HttpRequest request) => Answer(request, commerce, run));
            }

            app.MapPost(ServicePath + "/{operation}", (string operation) => Error(StatusCode.Error, "The service has no operation " + operation, StatusCodes.Status404NotFound));
            app.MapGet(ServicePath + "/ImageStreamGetById", () => Results.File(BlankPng, "image/png"));
            foreach (var page in commerce.Pages)
            {
                app.MapGet(page.Key, () => Results.Content(page.Value, "text/html", Encoding.UTF8));
            }

            Audkenni.Map(app, commerce);
            return app;
        }

        /// <summary>
        /// Creates and starts the service at url; port 0 takes a free port, which Address tells.
        /// </summary>
        public static WebApplication Start(string url)
        {
            var app = Create(new[] { "--urls", url });
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        /// <summary>
        /// The address the started service listens on, e.g. "http://127.0.0.1:5080".
        /// </summary>
        public static string Address(WebApplication app) => app.Urls.First();

        /// <summary>
        /// The service's data, e.g. for the password reset codes it made.
        /// </summary>
        public static Commerce Data(WebApplication app) => app.Services.GetRequiredService<Commerce>();

        public static string BaseAddress(HttpRequest request) => request.Scheme + "://" + request.Host;

        public static IResult Json(object value, int status = StatusCodes.Status200OK)
            => Results.Content(JsonConvert.SerializeObject(value), "application/json", Encoding.UTF8, status);

        private static IResult Error(StatusCode code, string message, int status) => Json(new { StatusCode = code.ToString(), Message = message }, status);

        private static async Task<IResult> Answer(HttpRequest request, Commerce commerce, Func<Args, object> run)
        {
            string text = await new StreamReader(request.Body, Encoding.UTF8).ReadToEndAsync();
            try
            {
                var reader = new JsonTextReader(new StringReader(string.IsNullOrWhiteSpace(text) ? "{}" : text)) { DateParseHandling = DateParseHandling.None };
                var args = new Args(JObject.Load(reader), BaseAddress(request));
                lock (commerce)
                {
                    return Json(run(args));
                }
            }
            catch (ServiceException ex)
            {
                int status = ex.Code == StatusCode.AuthenticationFailed ? StatusCodes.Status401Unauthorized
                    : ex.Code == StatusCode.ItemNotFound || ex.Code == StatusCode.AccountNotFound || ex.Code == StatusCode.ObjectNotFound ? StatusCodes.Status404NotFound
                    : ex.Code == StatusCode.UserNameExists || ex.Code == StatusCode.EmailExist ? StatusCodes.Status409Conflict
                    : StatusCodes.Status400BadRequest;
                return Error(ex.Code, ex.Message, status);
            }
            catch (JsonException ex)
            {
                return Error(StatusCode.Error, "The request could not be read: " + ex.Message, StatusCodes.Status400BadRequest);
            }
            catch (Exception ex)
            {
                return Error(StatusCode.Error, ex.GetType().Name + ": " + ex.Message, StatusCodes.Status500InternalServerError);
            }
        }
    }

    /// <summary>
    /// An operation's parameters, read by name (any case) from the posted JSON object.
    /// </summary>
    public class Args
    {
        private readonly JObject body;

        public Args(JObject body, string baseAddress)
        {
            this.body = body;
            BaseAddress = baseAddress;
        }

        /// <summary>
        /// The address the app called the service at, e.g. "http://127.0.0.1:5080".
        /// </summary>
        public string BaseAddress { get; }

        public string Text(string name)
        {
            var token = body.GetValue(name, StringComparison.OrdinalIgnoreCase);
            return token == null || token.Type == JTokenType.Null ? null : token.ToString();
        }

        public T Get<T>(string name)
        {
            var token = body.GetValue(name, StringComparison.OrdinalIgnoreCase);
            return token == null || token.Type == JTokenType.Null ? default(T) : token.ToObject<T>();
        }
    }

    /// <summary>
    /// An operation's failure, answered as {"StatusCode":"...","Message":"..."}.
    /// </summary>
    public class ServiceException : Exception
    {
        public ServiceException(StatusCode code, string message)
            : base(message)
        {
            Code = code;
        }

        public StatusCode Code { get; }
    }
}
