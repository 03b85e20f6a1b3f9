/*
 * Produces the tests to run for the given proxy settings, asynchronously and with cancellation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanleVia.Click2CAD.Settings;

namespace LanleVia.Click2CAD.Model.ConnectionTest
{
    public interface IConnectionTestService
    {
        Task<IEnumerable<IConnectionTest>> GetTestsAsync(IProxySettings proxySettingsWrapper, CancellationToken cancellationToken);
    }
}
