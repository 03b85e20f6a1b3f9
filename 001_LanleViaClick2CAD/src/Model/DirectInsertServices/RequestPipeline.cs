/*
 * Queues incoming tokens as requests and runs each one through the middleware chain in order, one
 * request at a time on a worker task. pendingRequests counts unfinished requests. The token
 * handler starts a worker only when the count rises from 0 to 1, and the worker stops when its
 * decrement brings the count back to 0. Progress<T> raises reports on the synchronisation context
 * captured at construction, or on the thread pool if there was none, and they are re-raised as
 * PipelineStateChanged.
 */
using System;
using System.Collections.Concurrent;
using LanleVia.Click2CAD.DataTypes;
using LanleVia.Click2CAD.Utilities;
using NLog;
using System.Threading;
using System.Threading.Tasks;

namespace LanleVia.Click2CAD.Model.DirectInsertServices
{
    public class RequestPipeline : IRequestPipeline
    {
        #region Fields

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly ITokenMonitor tokenMonitor;
        private readonly IRequestMiddleware[] middlewares;
        /// <summary>
        /// Volatile because Cancel runs on another thread while the worker replaces and disposes
        /// this source for each request.
        /// </summary>
        private volatile CancellationTokenSource cts;
        private ConcurrentQueue<RequestContext> requests = new ConcurrentQueue<RequestContext>();
        private int pendingRequests;
        private readonly IProgress<PipelineStateChangedEventArgs> progress;

        #endregion

        #region Constructors

        public RequestPipeline(ITokenMonitor tokenMonitor, params IRequestMiddleware[] middlewares)
        {
            this.tokenMonitor = tokenMonitor;
            this.tokenMonitor.TokenReceived += OnTokenReceived;
            
            this.middlewares = middlewares;
            
            var _progress = new Progress<PipelineStateChangedEventArgs>();
            _progress.ProgressChanged += (sender, args) => PipelineStateChanged?.Invoke(sender, args);
            progress = _progress;
        }
        
        #endregion

        #region Methods

        public event System.EventHandler<PipelineStateChangedEventArgs> PipelineStateChanged;
        
        /// <summary>
        /// Affects only the request in progress. Later queued requests get a fresh source and still
        /// run.
        /// </summary>
        public void Cancel()
        {
            cts?.Cancel();
            DisposeCancelationTokenSource();
        }

        private void OnTokenReceived(object sender, TokenReceivedEventArgs args)
        {
            logger.Trace($"OnTokenReceived - token={args.Content}");
            
            logger.Trace($"OnTokenReceived - queued actions count={requests.Count}");

            var context = new RequestContext(args.Content);
            requests.Enqueue(context);
                
            // Only the transition from 0 to 1 starts a worker. If a request is already running,
            // the count rises to 2 and the running worker picks up the new request.
            if (Interlocked.Increment(ref pendingRequests) == 1)
            {
                Task.Run(() => ProcessQueuedRequests());
            }
        }

        private void DisposeCancelationTokenSource()
        {
            cts?.Dispose();
            cts = null;
        }
        
        private async void ProcessQueuedRequests()
        {
            // The request is peeked, not dequeued, so it stays counted while it runs and is
            // removed in finally.
            while (requests.TryPeek(out var request))
            {
                var count = requests.Count;
                logger.Trace($"ProcessQueuedRequests - queued actions count={count}");
   
                try
                {
                    cts = new CancellationTokenSource();
                    var cancellationToken = cts.Token;
                    foreach (var middleware in middlewares)
                    {
                        // Checked between steps, so after Cancel no further middleware starts for
                        // this request.
                        cancellationToken.ThrowIfCancellationRequested();
                        await middleware.Invoke(request, progress, cancellationToken);
                    }
                    
                    progress.Report(PipelineStateChangedEventArgs.Ready());
                }
                catch (Exception e) when (e.IsCanceledException())
                {
                    // A cancelled request is reported as Ready, not as an error.
                    progress.Report(PipelineStateChangedEventArgs.Ready());
                }
                catch (Exception e)
                {
                    progress.Report(PipelineStateChangedEventArgs.Error(e));
                }
                finally
                {
                    requests.TryDequeue(out _);
                    DisposeCancelationTokenSource();
                }

                // If more tokens arrived meanwhile, the count stays above zero and the loop
                // continues with the next queued request.
                if (Interlocked.Decrement(ref pendingRequests) == 0)
                {
                    break;
                }
            }
        }
        
        #endregion
    }
}
