/*
 * Drives the direct insert pipeline end to end. A signed token copied to the fake clipboard starts
 * it, and a local test server serves the callback, the settings, the zipped part, the attribute
 * file and a signed program. Every state change is queued, and it is counted when it arrives off
 * the dispatcher. Run and AwaitTheEnd block on the finished event that Ready or Error sets, so a
 * test that runs twice must reset that event in between. Other tests swap single routes to stall,
 * fail or count requests, cancel through the downloader view model or the pipeline, and check the
 * clipboard monitor and the one-at-a-time order of pipeline steps.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LanleVia.Click2CAD.DataTypes;
using LanleVia.Click2CAD.DataTypes.Enums;
using LanleVia.Click2CAD.Model;
using LanleVia.Click2CAD.Model.Authentication;
using LanleVia.Click2CAD.Model.DirectInsertServices;
using LanleVia.Click2CAD.Settings;
using LanleVia.Click2CAD.Utilities;
using LanleVia.Click2CAD.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace LanleVia.Tests
{
    /// <summary>
    /// Job 2: a token copied to the clipboard runs the pipeline from confirmation to the CAD
    /// program's start; and the rules that stop it.
    /// </summary>
    public class DirectInsertTests : IDisposable
    {
        /// <summary>
        /// Signed once for all the tests; making a key and signing is slow.
        /// </summary>
        private static readonly Lazy<byte[]> VendorProgram = new Lazy<byte[]>(() => Click2CadServices.SignedProgram("Example Software Vendor Ltd"));

        private readonly Click2CadServices services = new Click2CadServices();
        private readonly TestServer server = new TestServer();
        /// <summary>
        /// Every state the pipeline reports, in order of arrival; Run returns the last one.
        /// </summary>
        private readonly ConcurrentQueue<PipelineStateChangedEventArgs> states = new ConcurrentQueue<PipelineStateChangedEventArgs>();
        private readonly ManualResetEventSlim finished = new ManualResetEventSlim();
        /// <summary>
        /// Stalled routes wait on this event; Dispose sets it so their handlers return before the
        /// server closes.
        /// </summary>
        private readonly ManualResetEventSlim release = new ManualResetEventSlim();
        private readonly IRequestPipeline pipeline;
        /// <summary>
        /// A fresh id per test, so each test unpacks into its own folder under Inserts.
        /// </summary>
        private readonly string uniqueId = Guid.NewGuid().ToString("N");
        /// <summary>
        /// Incremented with Interlocked because the handler can run on pipeline threads;
        /// AwaitTheEnd requires it to stay zero.
        /// </summary>
        private int statesOffTheDispatcher;

        public DirectInsertTests()
        {
            this.pipeline = this.services.Get<IRequestPipeline>();
            // Subscribed in the constructor, before any token is copied, so no state is missed;
            // both Ready and Error end a run.
            this.pipeline.PipelineStateChanged += (sender, e) =>
            {
                this.states.Enqueue(e);
                if (!this.services.Dispatcher.IsCurrent)
                    Interlocked.Increment(ref this.statesOffTheDispatcher);
                if (e.Status == PipelineStatus.Ready || e.Status == PipelineStatus.Error)
                    this.finished.Set();
            };

            this.server.Serve("callback", "ok");
            this.server.Serve("settings.xml", "<settings><setting id=\"ASSEMBLY_OF_PARTS\" value=\"false\" /></settings>");
            // The CAD file is served zipped so the unpack step has work to do; it must yield
            // part.sat containing the text solid.
            this.server.Serve("part.zip", Zip("part.sat", "solid"));
            this.server.Serve("part.att", "attributes");
            // The Lazy field signs once per test process, and every test instance reuses the
            // bytes.
            this.server.Serve("cadprogram.bin", VendorProgram.Value);
        }

        public void Dispose()
        {
            this.release.Set();
            this.server.Dispose();
        }

        /// <summary>
        /// Sign turns this anonymous object into the token. The version parameter gives every
        /// artifact another version, and executable gives the program another path. The four
        /// artifacts come in the order settings, CAD, attribute, executable, so part.att is the one
        /// the downloader shows as "3 of 4".
        /// </summary>
        private object Action(string version = "1.0.0.0", string executable = "cadprogram.bin") => new
        {
            UniqueId = this.uniqueId,
            CallbackUrl = this.server.Url("callback"),
            CultureId = "1031",
            UsageId = "7",
            SectionId = "12",
            Artifacts = new[]
            {
                new { SourceUrl = this.server.Url("settings.xml"), FileType = "SettingsFile", Version = version },
                new { SourceUrl = this.server.Url("part.zip"), FileType = "CadFile", Version = version },
                new { SourceUrl = this.server.Url("part.att"), FileType = "AttributeFile", Version = version },
                new { SourceUrl = this.server.Url(executable), FileType = "ExecutableFile", Version = version }
            }
        };

        private PipelineStateChangedEventArgs Run(string token)
        {
            // Copying the token is the only thing that starts a run; the pipeline's clipboard
            // monitor picks it up.
            this.services.Clipboard.Copy(ClipboardFormat.UnicodeText, token);
            this.AwaitTheEnd();
            return this.states.Last();
        }

        /// <summary>
        /// Waits for the end state and for what the dispatcher holds; every state must have come
        /// through the dispatcher.
        /// </summary>
        private void AwaitTheEnd()
        {
            Assert.True(this.finished.Wait(TimeSpan.FromSeconds(60)));
            // Sending an empty callback returns only after the dispatcher runs it, so the state
            // callbacks queued before it have run by the time the count is checked.
            this.services.Dispatcher.Send(state => { }, null);
            Assert.Equal(0, this.statesOffTheDispatcher);
        }

        private static byte[] Zip(string name, string content)
        {
            using (var memory = new MemoryStream())
            {
                // leaveOpen true keeps the MemoryStream usable after the archive is disposed; the
                // archive is disposed before ToArray so that its entries are fully written.
                using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
                using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
                    writer.Write(content);
                return memory.ToArray();
            }
        }

        [Fact]
        public void SignedTokenDownloadsUnpacksAndStartsTheCadProgram()
        {
            var end = this.Run(Click2CadServices.Sign(this.Action()));

            Assert.Equal(PipelineStatus.Ready, end.Status);
            Assert.Contains("POST callback", this.server.Requests);
            var cache = ((ApplicationDataService)this.services.Get<IApplicationDataService>()).GetAppCachePath();
            var inserts = Path.Combine(cache, "Inserts", this.uniqueId);
            Assert.Equal("solid", File.ReadAllText(Path.Combine(inserts, "part.sat")));
            var started = Assert.Single(this.services.CadProgram.Started);
            // The program is cached under Drivers, then its file name without extension, then the
            // artifact version.
            var executable = Path.Combine(cache, "Drivers", "cadprogram", "1.0.0.0", "cadprogram.bin");
            // The expected command line holds the cached program, /i, the unpacked CAD and
            // attribute files, culture 1031, usage 7 and section 12 from the token, and the
            // settings saved as SettingsFile.xml. Backslashes become slashes on both sides, so the
            // comparison does not depend on the path separator.
            Assert.Equal(
                $"{executable} /i /CAD_FILE:\"{Path.Combine(inserts, "part.sat")}\" /ATT_FILE:\"{Path.Combine(inserts, "part.att")}\" /L:1031 /L_USAGE:7 /L_SECTION:12 /SET_FILE:\"{Path.Combine(inserts, "SettingsFile.xml")}\"".Replace('\\', '/'),
                started.Replace('\\', '/'));
            var statuses = this.states.Select(s => s.Status).ToArray();
            Assert.Contains(PipelineStatus.Preparing, statuses);
            Assert.Contains(PipelineStatus.Downloading, statuses);
            Assert.Contains(PipelineStatus.Unpacking, statuses);

            // A query in the program's address is no part of where it lies in the cache.
            this.finished.Reset();
            // The reset above makes Run wait for this second run's own end; the expected path ends
            // in cadprogram.bin, without the v=1.2 query.
            end = this.Run(Click2CadServices.Sign(this.Action(version: "4.0.0.0", executable: "cadprogram.bin?v=1.2")));
            Assert.Equal(PipelineStatus.Ready, end.Status);
            Assert.StartsWith(Path.Combine(cache, "Drivers", "cadprogram", "4.0.0.0", "cadprogram.bin /i").Replace('\\', '/'), this.services.CadProgram.Started.Last().Replace('\\', '/'));
        }
    
        [Fact]
        public void RefusedTokensEndInErrorWithoutStartingTheCadProgram()
        {
            // Changing one value after signing must fail the check.
            var changed = Click2CadServices.Sign(this.Action()).Replace("\"1031\"", "\"1033\"");
            Assert.Equal("The token is not genuine.", this.Run(changed).Exception.Message);
            var signed = Click2CadServices.Sign(this.Action());
            this.finished.Reset();
            // Inserting a second CultureId before the closing brace leaves the signed text
            // untouched but adds a value, and this is refused too.
            Assert.Equal("The token is not genuine.", this.Run(signed.Insert(signed.Length - 1, ",\"CultureId\":\"1033\"")).Exception.Message);
            // A verifier built with the key loaded from Click2CadServices.PublicKey refuses the
            // token the harness signs, with the same message.
            var productKey = new TokenVerificationMiddleware(RSAHelper.LoadFromXml(Click2CadServices.PublicKey));
            Assert.Equal("The token is not genuine.", Assert.ThrowsAsync<Exception>(() => productKey.Invoke(new RequestContext(Click2CadServices.Sign(this.Action())), null, CancellationToken.None)).Result.Message);

            this.finished.Reset();
            // A version that is not a version number ends the run in Error, and the message quotes
            // the value.
            var end = this.Run(Click2CadServices.Sign(this.Action(version: "latest")));
            Assert.Equal(PipelineStatus.Error, end.Status);
            Assert.Contains("\"latest\" of artifact", end.Exception.Message);

            // A program is checked whatever its file name ends in; the versions keep each one apart
            // in the cache.
            var cache = ((ApplicationDataService)this.services.Get<IApplicationDataService>()).GetAppCachePath();
            // Each new served program comes with a new version, so the pipeline downloads it into
            // its own cache folder and checks its signature there.
            this.server.Serve("cadprogram.bin", "not a signed program");
            this.finished.Reset();
            end = this.Run(Click2CadServices.Sign(this.Action(version: "2.0.0.0")));
            Assert.Equal($"The file {Path.Combine(cache, "Drivers", "cadprogram", "2.0.0.0", "cadprogram.bin")} is not signed.".Replace('\\', '/'), end.Exception.Message.Replace('\\', '/'));

            // This program is signed, but by a subject whose name only begins with the expected
            // one, and it is refused as not genuine.
            this.server.Serve("cadprogram.bin", Click2CadServices.SignedProgram("Example Software Vendor Ltd Imitation"));
            this.finished.Reset();
            end = this.Run(Click2CadServices.Sign(this.Action(version: "3.0.0.0")));
            Assert.Equal($"The file {Path.Combine(cache, "Drivers", "cadprogram", "3.0.0.0", "cadprogram.bin")} is not genuine.".Replace('\\', '/'), end.Exception.Message.Replace('\\', '/'));

            // None of the refused runs got as far as starting the CAD program.
            Assert.Empty(this.services.CadProgram.Started);
        }

        [Fact]
        public void PartsAssemblyLeavesOutTheAttributeFile()
        {
            // With ASSEMBLY_OF_PARTS true in the served settings, the start line must have no
            // /ATT_FILE argument.
            this.server.Serve("settings.xml", "<settings><setting id=\"ASSEMBLY_OF_PARTS\" value=\"true\" /></settings>");

            Assert.Equal(PipelineStatus.Ready, this.Run(Click2CadServices.Sign(this.Action())).Status);
            Assert.DoesNotContain("/ATT_FILE:", Assert.Single(this.services.CadProgram.Started));
        }

        [Fact]
        public void DownloaderFollowsThePipelineAndItsCancelEndsInReady()
        {
            // The view model follows the pipeline's states and sends them over the Messenger with
            // the Downloader token, and the queue records them.
            var viewModel = new DownloaderViewModel(this.pipeline);
            var messages = new ConcurrentQueue<PipelineStatus>();
            Messenger.Default.Register<GenericMessage<PipelineStatus>>(this, "Downloader", m => messages.Enqueue(m.Content));
            // Sends one byte chunked, then holds the response open until release is set, so the
            // third download stays in progress while the test cancels.
            this.server.Routes["part.att"] = context =>
            {
                context.Response.SendChunked = true;
                context.Response.OutputStream.Write(new byte[] { 1 }, 0, 1);
                context.Response.OutputStream.Flush();
                this.release.Wait(TimeSpan.FromSeconds(30));
            };

            this.services.Clipboard.Copy(ClipboardFormat.UnicodeText, Click2CadServices.Sign(this.Action()));
            // Waits until the downloader shows the third of four files with its path before
            // cancelling.
            Assert.True(SpinWait.SpinUntil(() => viewModel.FileOrder == "3 of 4" && viewModel.FilePath?.EndsWith("part.att") == true, TimeSpan.FromSeconds(30)));
            viewModel.CancelCommand.Execute(null);

            this.AwaitTheEnd();
            Assert.Equal(PipelineStatus.Ready, this.states.Last().Status);
            Assert.Empty(this.services.CadProgram.Started);
            Assert.Contains(PipelineStatus.Preparing, messages);
            Assert.Contains(PipelineStatus.Ready, messages);
            Messenger.Default.Unregister(this);
        }

        [Fact]
        public void CancelDuringTheConfirmationEndsInReady()
        {
            // The callback is held open so the pipeline is still confirming when Cancel arrives;
            // setting release afterwards lets the handler return.
            this.server.Routes["callback"] = context => this.release.Wait(TimeSpan.FromSeconds(30));

            this.services.Clipboard.Copy(ClipboardFormat.UnicodeText, Click2CadServices.Sign(this.Action()));
            Assert.True(SpinWait.SpinUntil(() => this.server.Requests.Contains("POST callback"), TimeSpan.FromSeconds(30)));
            this.pipeline.Cancel();
            this.release.Set();

            this.AwaitTheEnd();
            Assert.Equal(PipelineStatus.Ready, this.states.Last().Status);
            Assert.Empty(this.services.CadProgram.Started);
        }

        [Fact]
        public void NotFoundArtifactIsRetriedThenReportedWithTheServersAnswer()
        {
            var requests = 0;
            // The first request gets a 404 and later ones get the byte 42, so with two tries the
            // download succeeds on the second.
            this.server.Routes["late.dat"] = context =>
            {
                if (Interlocked.Increment(ref requests) < 2)
                    context.Response.StatusCode = 404;
                else
                    context.Response.OutputStream.Write(new byte[] { 42 }, 0, 1);
            };
            var file = Path.Combine(TestEnvironment.Isolate(), "late.dat");
            var client = new ArtifactWebClient(this.services.Get<ICredentialCache>(), this.services.Login, this.services.Get<IProxySettings>())
            {
                ArtifactDownloadRetryCount = 2,
                ArtifactDownloadRetryWaitTime = 10
            };

            client.DownloadArtifactAsync(this.server.Url("late.dat"), file, CancellationToken.None).Wait();
            Assert.Equal(new byte[] { 42 }, File.ReadAllBytes(file));

            var viewModel = new DownloaderViewModel(this.pipeline);
            // The pipeline reads its retry settings from the shared settings, so they are set here
            // and reloaded in finally so that other tests see the stored values.
            Click2CadServices.Settings["ArtifactDownload_RetryCount"] = 2;
            Click2CadServices.Settings["ArtifactDownload_RetryWaitTime"] = 10;
            // With the part.att route removed, that file is not served, and both tries get the 404
            // the view model later shows.
            this.server.Routes.TryRemove("part.att", out _);
            try
            {
                var end = this.Run(Click2CadServices.Sign(this.Action()));
                Assert.Equal(ErrorType.ArtifactNotFound, Assert.IsType<ArtifactDownloadFailedException>(end.Exception).ErrorType);
            }
            finally
            {
                Click2CadServices.Settings.Reload();
            }

            // Two GETs for part.att, as the retry count of 2 allows.
            Assert.Equal(2, this.server.Requests.Count(r => r == "GET part.att"));
            Assert.Equal("The remote server returned an error: (404) Not Found.", viewModel.ErrorMessage);
        }

        [Fact]
        public void TokensArrivingAsTheLastOneEndsAreEachRunOnceAndOneAfterAnother()
        {
            var clipboard = new Click2CadServices.FakeClipboard();
            var step = new RecordingStep();
            // 2000 distinct tokens, each with an empty Artifacts array.
            var tokens = Enumerable.Range(0, 2000).Select(i => "{\"UniqueId\":\"" + i + "\",\"Artifacts\":[]}").ToArray();
            // The pipeline is built over a fresh clipboard with RecordingStep as its only step.
            new RequestPipeline(new ClipboardTokenMonitor(clipboard), step);

            // Each token comes as the step ends the one before, while the pipeline moves on.
            foreach (var token in tokens)
            {
                var seen = step.Seen.Count;
                clipboard.Copy(ClipboardFormat.UnicodeText, token);
                // Waits up to a second for the step to see the previous token before copying the
                // next one, so each copy arrives as the last run ends.
                SpinWait.SpinUntil(() => step.Seen.Count > seen, TimeSpan.FromSeconds(1));
            }

            SpinWait.SpinUntil(() => step.Seen.Count >= tokens.Length, TimeSpan.FromSeconds(1));
            // Compared after sorting: every token reached the step exactly once, whatever the
            // order.
            Assert.Equal(tokens.OrderBy(t => t), step.Seen.OrderBy(t => t));
            // The step never ran twice at the same time.
            Assert.Equal(1, step.MostAtOnce);
        }

        /// <summary>
        /// Records each token's JSON and the highest number of calls that were in progress at once.
        /// </summary>
        private sealed class RecordingStep : IRequestMiddleware
        {
            private int running;

            public ConcurrentQueue<string> Seen { get; } = new ConcurrentQueue<string>();

            public int MostAtOnce { get; private set; }

            public Task Invoke(RequestContext context, IProgress<PipelineStateChangedEventArgs> progress, CancellationToken cancellationToken)
            {
                var atOnce = Interlocked.Increment(ref this.running);
                this.MostAtOnce = Math.Max(this.MostAtOnce, atOnce);
                this.Seen.Enqueue(context.ActionJson);
                Interlocked.Decrement(ref this.running);
                return Task.CompletedTask;
            }
        }

        [Fact]
        public void OnlyClipboardTextThatIsATokenIsReceived()
        {
            var clipboard = new Click2CadServices.FakeClipboard();
            var monitor = new ClipboardTokenMonitor(clipboard);
            var received = new ConcurrentQueue<string>();
            monitor.TokenReceived += (sender, e) => received.Enqueue(e.Content);
            var token = Click2CadServices.Sign(this.Action());

            // Text in the plain format, JSON that is not a signed token, and an object that is not
            // a string are all ignored; only the signed token is raised, and only once.
            clipboard.Copy(ClipboardFormat.Text, "just some text");
            clipboard.Copy(ClipboardFormat.UnicodeText, "{\"UniqueId\":\"x\"}");
            clipboard.Copy(ClipboardFormat.UnicodeText, new object());
            clipboard.Copy(ClipboardFormat.UnicodeText, token);

            Assert.Equal(token, Assert.Single(received));
        }
    }
}
