// Stand-in for the search index service: hosts LuceneIndex (contract ILuceneIndex) with NetTcpBinding(SecurityMode.None)
// on net.tcp://127.0.0.1:<port>/LuceneIndex over the data of a seed.json; prints "ready" when it listens, then serves
// until the process is stopped.
using System;
using System.ServiceModel;
using System.Threading;
using CustomerPanel.IndexServiceInterface;

namespace IndexService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: IndexService.exe <port> <seed.json>");
                return 2;
            }
            var host = new ServiceHost(new LuceneIndex(args[1]));
            host.AddServiceEndpoint(typeof(ILuceneIndex), new NetTcpBinding(SecurityMode.None), $"net.tcp://127.0.0.1:{int.Parse(args[0])}/LuceneIndex");
            host.Open();
            Console.WriteLine("ready");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
