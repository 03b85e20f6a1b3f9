/*
 * Holds weaver version strings as compile-time constants.
 */
namespace EvteRio
{
    internal class ProcessedByFody
    {
        internal const string FodyVersion = "6.0.8.0";
        internal const string Costura = "4.1.0.0";
    }

}
