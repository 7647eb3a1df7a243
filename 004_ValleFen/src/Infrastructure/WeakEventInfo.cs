using System;
using System.Reflection;

namespace ValleFen.Infrastructure
{
    /// <summary>
    /// Weak link to the target of an event handler; cleared once the target is collected.
    /// </summary>
    public class WeakEventInfo
    {
        internal static readonly FieldInfo TargetFieldInfo = typeof(WeakEventInfo).GetField("Target");

        internal static readonly MethodInfo ClearMethodInfo = typeof(WeakEventInfo).GetMethod("Clear");

        public WeakReference Target;

        public void Clear()
        {
            Target = null;
        }
    }
}
