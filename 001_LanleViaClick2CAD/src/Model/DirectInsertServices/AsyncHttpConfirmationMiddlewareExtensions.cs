/*
 * Registers AsyncHttpConfirmationMiddleware as the next step of the pipeline being built,
 * returning the builder for chaining.
 */
namespace LanleVia.Click2CAD.Model.DirectInsertServices
{
    public static class AsyncHttpConfirmationMiddlewareExtensions
    {
        public static IPipelineBuilder UseAsyncHttpConfirmation(this IPipelineBuilder builder)
        {
            return builder.UseMiddleware<AsyncHttpConfirmationMiddleware>();
        }
    }
}
