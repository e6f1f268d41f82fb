// Stand-in for Xamarin.Essentials: the share sheet for a text or a file, which here is told on standard output and to listeners.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class ShareTextRequest
    {
        public string Text { get; set; }

        public string Title { get; set; }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath ?? throw new ArgumentNullException(nameof(fullPath));
        }

        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }

        public ShareFile File { get; set; }
    }

    public static class Share
    {
        /// <summary>
        /// Raised with "share: TITLE: TEXT" or "share: TITLE: FILE" each time something is shared.
        /// </summary>
        public static event EventHandler<string> Shared;

        public static Task RequestAsync(ShareTextRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            Tell("share: " + request.Title + ": " + request.Text);
            return Task.CompletedTask;
        }

        public static Task RequestAsync(ShareFileRequest request)
        {
            if (request?.File == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            Tell("share: " + request.Title + ": " + request.File.FullPath);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Standard output gets one line: line breaks in the text are written as \n. Listeners get
        /// the text as it is.
        /// </summary>
        private static void Tell(string text)
        {
            Console.Out.WriteLine(text.Replace("\r\n", "\n").Replace("\n", "\\n"));
            Shared?.Invoke(null, text);
        }
    }
}
