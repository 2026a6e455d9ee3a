// Stands in for TypeConstraintAttribute of the package Microsoft.Xaml.Behaviors.Wpf (not served here).
using System;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// Names the type of object a behavior may be attached to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class TypeConstraintAttribute : Attribute
    {
        public TypeConstraintAttribute(Type constraint)
        {
            Constraint = constraint;
        }

        public Type Constraint { get; }
    }
}
