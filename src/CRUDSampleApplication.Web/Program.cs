/*
 * Console host for NorthwindService. Start opens a basic-HTTP endpoint at a fixed .svc path, and
 * Main prints that address and then sleeps forever so the host stays open.
 */
namespace CRUDSampleApplication.Web
{
    using System;
    using System.Configuration;
    using System.ServiceModel;
    using System.Threading;

    public static class Program
    {
        public static void Main()
        {
            Console.WriteLine("NorthwindService is serving at " + Start().Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        // Hosts NorthwindService where NorthwindContext() calls it.
        public static ServiceHost Start()
        {
            var host = new ServiceHost(typeof(NorthwindService));
            // Standard Uri resolution replaces the last segment of a BaseAddress that lacks a
            // trailing slash.
            host.AddServiceEndpoint(typeof(NorthwindService), new BasicHttpBinding(), new Uri(new Uri(ConfigurationManager.AppSettings["BaseAddress"]), "CRUDSampleApplication-Web-NorthwindService.svc"));
            host.Open();
            return host;
        }
    }
}
