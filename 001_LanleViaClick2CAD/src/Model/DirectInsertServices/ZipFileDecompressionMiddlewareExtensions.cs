/*
 * Registers ZipFileDecompressionMiddleware as the next step of the pipeline and returns the
 * builder for chaining.
 */
namespace LanleVia.Click2CAD.Model.DirectInsertServices
{
    public static class ZipFileDecompressionMiddlewareExtensions
    {
        public static IPipelineBuilder UseZipFileDecompression(this IPipelineBuilder builder)
        {
            return builder.UseMiddleware<ZipFileDecompressionMiddleware>();
        }
    }
}
