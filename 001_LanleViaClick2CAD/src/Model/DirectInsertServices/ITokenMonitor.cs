using System;
using LanleVia.Click2CAD.DataTypes;

namespace LanleVia.Click2CAD.Model.DirectInsertServices
{
    /// <summary>
    /// Tells when a direct insert token arrives; the pipeline's first step.
    /// </summary>
    public interface ITokenMonitor : IRequestMiddleware
    {
        event EventHandler<TokenReceivedEventArgs> TokenReceived;
    }
}
