/*
 * Hands out artifact web clients through New.
 */
namespace LanleVia.Click2CAD.Model
{
    public interface IArtifactWebClientFacory
    {
        IArtifactWebClient New();
    }
}
