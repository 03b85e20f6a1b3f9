/*
 * Extension that reads a single custom attribute declared directly on an assembly, ignoring
 * inherited attributes, and returns it typed as T.
 */
using System;
using System.Reflection;

namespace LanleVia.Click2CAD.Utilities
{
#pragma warning disable CA1052 // Static holder types should be Static or NotInheritable
    public static class AssemblyExtension
#pragma warning restore CA1052 // Static holder types should be Static or NotInheritable
    {
        public static T GetCustomAttribute<T>(this Assembly assembly) where T : Attribute =>
            assembly.GetCustomAttributes(typeof(T), false)[0] as T;
    }
}
