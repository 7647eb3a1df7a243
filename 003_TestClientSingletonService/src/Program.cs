/*
 * Creates a SingletonServiceClient, prints the message it returns from two calls, then closes the
 * client.
 */
using System;
using TestClient.SingletonService;

namespace TestClient
{
    internal static class Program
    {
        private static void Main()
        {
            var client = new SingletonServiceClient();
            for (var i = 0; i < 2; i++)
            {
                Console.WriteLine(client.GetServiceMessage());
            }

            client.Close();
        }
    }
}
