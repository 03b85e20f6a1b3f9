using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using LanleVia.Click2CAD.DataTypes;
using LanleVia.Click2CAD.DataTypes.Enums;
using LanleVia.Click2CAD.Model;
using LanleVia.Click2CAD.Model.DirectInsertServices;
using Xunit;

namespace LanleVia.Tests
{
    /// <summary>
    /// Job 2: a token copied to the clipboard runs the pipeline from confirmation to the CAD
    /// program's start; and the rules that stop it.
    /// </summary>
    public class DirectInsertTests : IDisposable
    {
        private readonly Click2CadServices services = new Click2CadServices();
        private readonly TestServer server = new TestServer();
        private readonly ConcurrentQueue<PipelineStateChangedEventArgs> states = new ConcurrentQueue<PipelineStateChangedEventArgs>();
        private readonly ManualResetEventSlim finished = new ManualResetEventSlim();
        private readonly IRequestPipeline pipeline;
        private readonly string uniqueId = Guid.NewGuid().ToString("N");

        public DirectInsertTests()
        {
            this.pipeline = this.services.Get<IRequestPipeline>();
            this.pipeline.PipelineStateChanged += (sender, e) =>
            {
                this.states.Enqueue(e);
                if (e.Status == PipelineStatus.Ready || e.Status == PipelineStatus.Error)
                    this.finished.Set();
            };

            this.server.Serve("callback", "ok");
            this.server.Serve("settings.xml", "<settings><setting id=\"ASSEMBLY_OF_PARTS\" value=\"false\" /></settings>");
            this.server.Serve("part.zip", Zip("part.sat", "solid"));
            this.server.Serve("part.att", "attributes");
            this.server.Serve("cadprogram.bin", "program");
        }

        public void Dispose() => this.server.Dispose();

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
            this.services.Clipboard.Copy(ClipboardFormat.UnicodeText, token);
            Assert.True(this.finished.Wait(TimeSpan.FromSeconds(60)));
            Thread.Sleep(300);
            return this.states.Last(s => s.Status == PipelineStatus.Ready || s.Status == PipelineStatus.Error);
        }

        private static byte[] Zip(string name, string content)
        {
            using (var memory = new MemoryStream())
            {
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
            var executable = Path.Combine(cache, "Drivers", "cadprogram", "1.0.0.0", "cadprogram.bin");
            Assert.Equal(
                $"{executable} /i /CAD_FILE:\"{Path.Combine(inserts, "part.sat")}\" /ATT_FILE:\"{Path.Combine(inserts, "part.att")}\" /L:1031 /L_USAGE:7 /L_SECTION:12 /SET_FILE:\"{Path.Combine(inserts, "SettingsFile.xml")}\"".Replace('\\', '/'),
                started.Replace('\\', '/'));
            var statuses = this.states.Select(s => s.Status).ToArray();
            Assert.Contains(PipelineStatus.Preparing, statuses);
            Assert.Contains(PipelineStatus.Downloading, statuses);
            Assert.Contains(PipelineStatus.Unpacking, statuses);
        }
    }
}
