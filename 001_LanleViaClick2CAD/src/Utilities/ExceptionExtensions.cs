/*
 * Classifies exceptions for callers that handle network errors: cancellation, HTTP 401, HTTP 407,
 * plus a helper that digs out the innermost message.
 */
using System;
using System.Net;

namespace LanleVia.Click2CAD.Utilities
{
	public static class ExceptionExtensions
	{
		public static bool IsCanceledException(this Exception e)
		{
			// Cancellation is detected on the exception itself or on its immediate inner
			// exception, and a WebException whose status is RequestCanceled also counts.
			return e is OperationCanceledException ||
			       e.InnerException is OperationCanceledException ||
			       e is WebException webException && webException.Status == WebExceptionStatus.RequestCanceled;
		}

		public static bool IsUnauthorizedException(this Exception e)
		{
			return e is WebException webException && webException.Response is HttpWebResponse response && response.StatusCode == HttpStatusCode.Unauthorized;
		}

		public static bool IsProxyAuthenticationRequiredException(this Exception e)
		{
			return e is WebException webException && webException.Response is HttpWebResponse response && response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired;
		}

		public static string InnerMessage(this Exception e)
		{
			// Follows the InnerException chain to the last link, so an exception wrapped twice
			// reports the message of the deepest one.
			while (e.InnerException != null)
			{
				e = e.InnerException;
			}

			return e.Message;
		}
	}
}
