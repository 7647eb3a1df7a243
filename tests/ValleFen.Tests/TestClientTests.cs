using System.ServiceModel;
using TestClient.SingletonService;
using Xunit;

namespace ValleFen.Tests
{
    public class TestClientTests
    {
        [Fact]
        public void SingletonServiceCountsCallsOfTheClient()
        {
            const string address = "http://127.0.0.1:8743/SingletonService";
            using (var host = new ServiceHost(new SingletonServiceStub.SingletonService()))
            {
                host.AddServiceEndpoint(typeof(SingletonServiceStub.ISingletonService), new BasicHttpBinding(), address);
                host.Open();
                var client = new SingletonServiceClient(new BasicHttpBinding(), new EndpointAddress(address));
                var first = client.GetServiceMessage();
                var second = client.GetServiceMessage();
                client.Close();
                Assert.NotEqual(first, second);
            }
        }
    }
}
