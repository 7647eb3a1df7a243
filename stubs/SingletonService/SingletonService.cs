// Stand-in for the SingletonService that the test client (003) calls; that service is not in this project.
using System;
using System.ServiceModel;
using System.Threading;

namespace SingletonServiceStub
{
    [ServiceContract(Namespace = "http://tempuri.org/")]
    public interface ISingletonService
    {
        [OperationContract]
        string GetServiceMessage();
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class SingletonService : ISingletonService
    {
        private readonly Guid id = Guid.NewGuid();
        private int calls;

        public string GetServiceMessage()
        {
            return "Instance " + id + " served call " + Interlocked.Increment(ref calls);
        }

        private static void Main()
        {
            using (var host = new ServiceHost(new SingletonService()))
            {
                host.Open();
                Console.WriteLine("Listening on " + host.Description.Endpoints[0].Address + "; Enter stops.");
                if (Console.ReadLine() == null)
                    Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
