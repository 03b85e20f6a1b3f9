/*
 * A pipeline step that posts an empty string to the action's callback URL to confirm the request.
 * Cancellation and unauthorised failures are passed on to the pipeline. Any other failure is
 * swallowed, so the request continues.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LanleVia.Click2CAD.DataTypes;
using LanleVia.Click2CAD.Utilities;

namespace LanleVia.Click2CAD.Model.DirectInsertServices
{
    public class AsyncHttpConfirmationMiddleware : IRequestMiddleware
    {
        #region Fields

        private readonly IArtifactWebClientFacory webClientFactory;
        
        #endregion

        #region Constructors
        
        public AsyncHttpConfirmationMiddleware(IArtifactWebClientFacory webClientFactory)
        {
            this.webClientFactory = webClientFactory;
        }
        
        #endregion

        #region Methods 

        public async Task Invoke(RequestContext context, IProgress<PipelineStateChangedEventArgs> progress, CancellationToken cancellationToken)
        {
            // Fails fast before any progress is reported or a client is created.
            cancellationToken.ThrowIfCancellationRequested();

            progress.Report(PipelineStateChangedEventArgs.Preparing());
            using (var client = webClientFactory.New())
            {
                try
                {
                    await client.UploadStringTaskAsync(context.Action.CallbackUrl, string.Empty);
                }
                catch (System.Exception e) when (e.IsCanceledException() || e.IsUnauthorizedException())
                {
                    // Awaiting the faulted task rethrows e, so the pipeline sees it as a
                    // cancellation or an authorisation error.
                    await Task.FromException(e);
                }
                catch
                {
                    // ignored
                }
            }
        }

        #endregion
    }
}
