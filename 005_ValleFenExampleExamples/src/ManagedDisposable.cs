/*
 * Empty DisposableObject subclass that the managed-scope examples resolve and then dispose.
 */
using ValleFen.Core;

namespace ValleFen.Example.Examples
{
    public class ManagedDisposable : DisposableObject
    {
    }
}
