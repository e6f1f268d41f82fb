// Stand-in for the phone and its user: starts the app headless and reads commands from standard input.
using System;

namespace ScanPayGo.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string server = null, data = null, location = null, device = null, model = null;
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--server": server = args[i + 1]; break;
                    case "--data": data = args[i + 1]; break;
                    case "--location": location = args[i + 1]; break;
                    case "--device": device = args[i + 1]; break;
                    case "--model": model = args[i + 1]; break;
                    default:
                        Console.Error.WriteLine("unknown option " + args[i]);
                        return 2;
                }
            }
            if (server == null)
            {
                Console.Error.WriteLine("usage: --server URL [--data DIR] [--device NAME --model NAME] [--location LAT,LON]");
                return 2;
            }

            var phone = Phone.Start(server, data, location, device, model);
            Console.WriteLine(phone.Show());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                    break;
                var output = phone.Do(line);
                if (output.Length > 0)
                    Console.WriteLine(output);
            }
            return 0;
        }
    }
}
