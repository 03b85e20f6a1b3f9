/*
 * Registers InsertionMiddleware as the next pipeline step and returns the builder for chaining.
 */
namespace LanleVia.Click2CAD.Model.DirectInsertServices
{
    public static class InsertionMiddlewareExtensions
    {
        public static IPipelineBuilder UseInsertion(this IPipelineBuilder builder)
        {
            return builder.UseMiddleware<InsertionMiddleware>();
        }
    }
}
