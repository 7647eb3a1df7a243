/*
 * Finds and runs every concrete ExampleBase in this assembly, printing passed, or failed with the
 * exception, for each.
 */
using System;
using System.Linq;
using ValleFen.Example.Infrastructure;

namespace ValleFen.Example
{
    internal static class Program
    {
        /// <summary>
        /// Runs every example; the exit code is the number that failed.
        /// </summary>
        private static int Main()
        {
            // Each type needs a public parameterless constructor; Select is lazy, so each instance
            // is created as the loop reaches it.
            var examples = typeof(Program).Assembly.GetTypes()
                .Where(type => typeof(ExampleBase).IsAssignableFrom(type) && !type.IsAbstract)
                .Select(type => (ExampleBase) Activator.CreateInstance(type));
            var failed = 0;

            foreach (var example in examples)
            {
                try
                {
                    example.Run();
                    Console.WriteLine("{0}: passed", example.Name);
                }
                catch (Exception exception)
                {
                    failed++;
                    Console.WriteLine("{0}: failed{1}{2}", example.Name, Environment.NewLine, exception);
                }
            }

            // With two failing examples Main returns 2; when all pass it returns 0.
            return failed;
        }
    }
}
