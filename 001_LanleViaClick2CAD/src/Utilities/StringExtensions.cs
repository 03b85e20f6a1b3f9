/*
 * Converts a string to a Uri; the Uri constructor throws on null and on strings that are not
 * absolute URIs.
 */
using System;

namespace LanleVia.Click2CAD.Utilities
{
#pragma warning disable CA1052 // Static holder types should be Static or NotInheritable
    public static class StringExtensions
#pragma warning restore CA1052 // Static holder types should be Static or NotInheritable
    {
        public static Uri ToUri(this string value)
        {
            return new Uri(value);
        }
    }
}
