/*
 * ITest implementation stamped with a fresh Guid, so separate instances can be told apart.
 */
using System;

namespace ValleFen.Example.Examples
{
    public class Test : ITest
    {
        public Test()
        {
            this.Id = Guid.NewGuid();
        }

        public Guid Id { get; set; }
    }
}
