using System;
using System.Threading;
using System.Threading.Tasks;
using LanleVia.Click2CAD.DataTypes;

namespace LanleVia.Click2CAD.Model.DirectInsertServices
{
    /// <summary>
    /// One step of the direct insert pipeline.
    /// </summary>
    public interface IRequestMiddleware
    {
        Task Invoke(RequestContext context, IProgress<PipelineStateChangedEventArgs> progress, CancellationToken cancellationToken);
    }
}
