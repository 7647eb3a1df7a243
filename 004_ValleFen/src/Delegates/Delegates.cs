/*
 * Delegate shapes for compiled accessors and method invokers; the ref forms let a value-type
 * target be changed in place.
 */
namespace ValleFen.Delegates
{
    public delegate void SetterValueTypeDelegate<T>(ref T target, object value);

    public delegate void SetterDelegate<in T>(T target, object value);

    public delegate T GetterDelegate<in TTarget, out T>(TTarget target);

    public delegate object InvokeMethodValueTypeDelegate<T>(ref T target, object[] args);

    public delegate object InvokeMethodDelegate<in T>(T target, object[] args);
}
