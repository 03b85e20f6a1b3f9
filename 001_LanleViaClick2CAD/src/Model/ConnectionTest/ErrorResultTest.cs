/*
 * Connection test that never connects. It builds its failed result in the constructor, using
 * ConnectionTestResult.Error with the given URI, type and exception. StartAsync returns that same
 * result at once, whatever proxy settings or cancellation token it is given.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LanleVia.Click2CAD.Settings;
using LanleVia.Click2CAD.Utilities;

namespace LanleVia.Click2CAD.Model.ConnectionTest
{
    public class ErrorResultTest : IConnectionTest
    {
        private readonly ConnectionTestResult testResult;

        public ErrorResultTest(string uriString, ConnectionTestType testType, Exception exception = null)
        {
            testResult = ConnectionTestResult.Error(uriString, testType, exception);

            TestType = testType;
            Uri = uriString.ToUri();
        }

        public ConnectionTestType TestType { get; }
        public Uri Uri { get; }

        public static IConnectionTest ErrorTest(string uri, ConnectionTestType testType, Exception e)
            => new ErrorResultTest(uri, testType, e);

        /// <summary>
        /// Finishes synchronously through a completed task; cancellation is never observed.
        /// </summary>
        public Task<ConnectionTestResult> StartAsync(IProxySettings proxySettingsWrapper, CancellationToken cancellationToken)
            => Task.FromResult(testResult);
    }
}
