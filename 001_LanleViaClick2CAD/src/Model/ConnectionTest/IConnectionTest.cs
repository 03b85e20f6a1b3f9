/*
 * One test aimed at a URI, run with the given proxy settings, cancellable, and completing with its
 * result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LanleVia.Click2CAD.Settings;

namespace LanleVia.Click2CAD.Model.ConnectionTest
{
    public interface IConnectionTest
    {
        ConnectionTestType TestType { get; }

        Uri Uri { get; }

        Task<ConnectionTestResult> StartAsync(IProxySettings proxySettingsWrapper, CancellationToken cancellationToken);
    }
}
