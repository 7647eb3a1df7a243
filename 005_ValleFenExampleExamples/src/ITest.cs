/*
 * A contract holding one readable and writable Guid, Id.
 */
using System;

namespace ValleFen.Example.Examples
{
    public interface ITest
    {
        Guid Id { get; set; }
    }
}
