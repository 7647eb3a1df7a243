/*
 * Hosts the singleton service on a fixed local address, runs TestClient under mono against it, and
 * expects exactly two output lines that differ. The service answers with its one instance id and a
 * call counter, for example "... served call 1" and then "... served call 2", so two calls to the
 * same instance give two distinct lines.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using Xunit;

namespace ValleFen.Tests
{
    public class TestClientTests
    {
        [Fact]
        public void TestClientPrintsTheMessagesOfTheOneServiceInstance()
        {
            using (var host = new ServiceHost(new SingletonServiceStub.SingletonService()))
            {
                // This host is built by the test, so the endpoint is added in code. TestClient is
                // expected to call this address on port 8733.
                host.AddServiceEndpoint(typeof(SingletonServiceStub.ISingletonService), new BasicHttpBinding(),
                    "http://127.0.0.1:8733/SingletonService");
                host.Open();

                var start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestClient.exe"))
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                };
                using (var process = Process.Start(start))
                {
                    // The output is read to the end before WaitForExit, so the client cannot block
                    // on a full pipe. Splitting on '\n' drops empty lines.
                    var lines = process.StandardOutput.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    process.WaitForExit();

                    Assert.Equal(0, process.ExitCode);
                    Assert.Equal(2, lines.Length);
                    Assert.NotEqual(lines[0], lines[1]);
                }
            }
        }
    }
}
