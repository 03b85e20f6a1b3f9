/*
 * Outcome of a single connection test: the tested URI, the kind of test, and an exception when the
 * test failed. A null Exception means success. The Error factory unwraps some failures before
 * storing them.
 */
using System;
using System.Net;
using System.Net.Sockets;
using LanleVia.Click2CAD.DataTypes;
using LanleVia.Click2CAD.Properties;
using LanleVia.Click2CAD.Utilities;

namespace LanleVia.Click2CAD.Model.ConnectionTest
{
    public class ConnectionTestResult
    {
        public ConnectionTestResult(string uriString, ConnectionTestType testType, Exception exception = null)
        {
            Uri = uriString.ToUri();
            TestType = testType;
            Exception = exception;
        }

        [CanBeNull]
        public Exception Exception { get; }
        public ConnectionTestType TestType { get; }
        public Uri Uri { get; }

        /// <summary>
        /// A refused connection or invalid proxy settings come wrapped in the web client's
        /// WebException; the result holds them as themselves.
        /// </summary>
        public static ConnectionTestResult Error(string uri, ConnectionTestType testType, Exception e) =>
            new ConnectionTestResult(uri, testType, e is WebException && (e.InnerException is SocketException || e.InnerException is ProxyConfigurationException) ? e.InnerException : e);
        public static ConnectionTestResult Success(string uri, ConnectionTestType testType) => new ConnectionTestResult(uri, testType);
    }
}
