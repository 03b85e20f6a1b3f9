/*
 * Registers DownloaderMiddleware as the next pipeline step and returns the builder for chaining.
 */
namespace LanleVia.Click2CAD.Model.DirectInsertServices
{
    public static class DownloaderMiddlewareExtensions
    {
        public static IPipelineBuilder UseDownloader(this IPipelineBuilder builder)
        {
            return builder.UseMiddleware<DownloaderMiddleware>();
        }
    }
}
