// Stand-in for the ZXing.Net.Mobile library: the full-screen scanner, which answers the next code the host feeds it.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        private static readonly List<MobileBarcodeScanner> openScanners = new List<MobileBarcodeScanner>();

        private TaskCompletionSource<Result> pendingScan;

        /// <summary>
        /// The scanners whose Scan is waiting for a code, oldest first. The host's scan command
        /// answers them before any scanner view, and its back command cancels them.
        /// </summary>
        public static IReadOnlyList<MobileBarcodeScanner> OpenScanners
        {
            get
            {
                lock (openScanners)
                {
                    return openScanners.ToArray();
                }
            }
        }

        /// <summary>
        /// Opens the scanner and ends with the code it reads, or with null when it is cancelled.
        /// A second call while one is open waits for the same code.
        /// </summary>
        public Task<Result> Scan()
        {
            lock (openScanners)
            {
                if (pendingScan == null)
                {
                    pendingScan = new TaskCompletionSource<Result>(TaskCreationOptions.RunContinuationsAsynchronously);
                    openScanners.Add(this);
                }

                return pendingScan.Task;
            }
        }

        public void Cancel()
        {
            Close()?.SetResult(null);
        }

        /// <summary>
        /// The camera reads code and the scanner closes. Answers false when no scan is waiting.
        /// </summary>
        public bool SendScan(string code, BarcodeFormat format = BarcodeFormat.EAN_13)
        {
            TaskCompletionSource<Result> scan = Close();
            if (scan == null)
            {
                return false;
            }

            scan.SetResult(new Result(code, null, null, format));
            return true;
        }

        private TaskCompletionSource<Result> Close()
        {
            lock (openScanners)
            {
                TaskCompletionSource<Result> scan = pendingScan;
                pendingScan = null;
                openScanners.Remove(this);
                return scan;
            }
        }
    }
}
