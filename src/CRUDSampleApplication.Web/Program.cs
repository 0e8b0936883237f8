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
            var host = Start();
            Console.WriteLine("NorthwindService is serving at " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Hosts NorthwindService at the address that NorthwindContext() calls, relative to the setting BaseAddress.
        /// </summary>
        public static ServiceHost Start()
        {
            var host = new ServiceHost(typeof(NorthwindService));
            host.AddServiceEndpoint(typeof(NorthwindService), new BasicHttpBinding(),
                new Uri(new Uri(ConfigurationManager.AppSettings["BaseAddress"]), "CRUDSampleApplication-Web-NorthwindService.svc"));
            host.Open();
            return host;
        }
    }
}
