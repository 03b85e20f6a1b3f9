/*
 * Registers TokenVerificationMiddleware as the next pipeline step and returns the builder for
 * chaining.
 */
namespace LanleVia.Click2CAD.Model.DirectInsertServices
{
    public static class TokenVerificationMiddlewareExtensions
    {
        public static IPipelineBuilder UseTokenVerification(this IPipelineBuilder builder)
        {
            return builder.UseMiddleware<TokenVerificationMiddleware>();
        }
    }
}
