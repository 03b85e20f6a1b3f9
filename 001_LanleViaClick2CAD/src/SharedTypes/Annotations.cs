using System;

namespace LanleVia.SharedTypes.Annotations
{
    /// <summary>
    /// Marks a value that may be null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }
}
