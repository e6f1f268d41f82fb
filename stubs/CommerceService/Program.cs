// Stand-in for the commerce web service: runs it on the addresses given with --urls until it is stopped.
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;

namespace CommerceService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var app = CommerceServer.Create(args);
            app.Start();
            foreach (var url in app.Urls)
            {
                Console.WriteLine("Commerce service at " + url + CommerceServer.ServicePath);
            }

            app.WaitForShutdown();
        }
    }
}
