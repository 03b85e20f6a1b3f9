/*
 * Builds a SimpleIoc container holding Click2CAD's services with their real implementations,
 * except the clipboard watcher, the login prompt and the process launcher. Those three resolve to
 * recording fakes owned by this object, which tests drive and inspect. The constructor first calls
 * TestEnvironment.Isolate, resets UserSettings and loads the XML localizations in English, then
 * registers the services. Factory registrations such as the request pipeline run only when first
 * resolved, and the pipeline is built inside QueuedContext so its progress callbacks run on that
 * one thread. Static helpers make tokens signed with this run's RSA key, and Authenticode-signed
 * executables whose certificate chain ends in a root this run creates.
 */
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Text;
using System.Threading;
using LanleVia.Click2CAD.DataTypes;
using LanleVia.Click2CAD.DataTypes.Enums;
using LanleVia.Click2CAD.Localization;
using LanleVia.Click2CAD.Localization.Xml;
using LanleVia.Click2CAD.Model;
using LanleVia.Click2CAD.Model.Authentication;
using LanleVia.Click2CAD.Model.ConnectionTest;
using LanleVia.Click2CAD.Model.DirectInsertServices;
using LanleVia.Click2CAD.Model.SettingsServices;
using LanleVia.Click2CAD.Properties;
using LanleVia.Click2CAD.Settings;
using LanleVia.Click2CAD.Utilities;
using LanleVia.Click2CAD.Utilities.Wrappers;
using GalaSoft.MvvmLight.Ioc;
using Mono.Security.Authenticode;
using Mono.Security.X509.Extensions;
using Newtonsoft.Json;
using SystemWrapper.IO;
using MonoX509 = Mono.Security.X509;

namespace LanleVia.Tests
{
    /// <summary>
    /// Click2CAD's services joined as its ViewModelLocator joins them (which cannot load without
    /// WPF), with stand-ins only for the Windows hosts: the clipboard watcher, the login dialog and
    /// the CAD program.
    /// </summary>
    internal sealed class Click2CadServices
    {
        public Click2CadServices()
        {
            TestEnvironment.Isolate();
            UserSettings.Default.Reset();
            LocalizationManager.SetLocalizationProviders(new XmlLocalizationProviderFactory().GetLocalizationProviders().ToArray());
            // The language is set explicitly, so localized texts here do not follow the machine's
            // culture.
            LocalizationManager.Current.CurrentLanguage = CultureInfo.GetCultureInfo("en");

            var c = this.Container;
            c.Register<IDirectoryWrap, DirectoryWrap>();
            c.Register<IFileWrap, FileWrap>();
            c.Register<IShortcutService, ShortcutService>();
            c.Register<IApplicationService, ApplicationService>();
            // These factories hand back this object's own fakes, so what a test does through
            // Clipboard, Login or CadProgram reaches the services that depend on them.
            c.Register<IClipboardWatcher>(() => this.Clipboard);
            c.Register<ITokenMonitor, ClipboardTokenMonitor>();
            c.Register<IApplicationDataService, ApplicationDataService>();
            c.Register<IGeneralSettings, GeneralSettingsWrapper>();
            c.Register<IProxySettings, ProxySettingsWrapper>();
            c.Register<ILocalizationManager>(() => LocalizationManager.Current);
            c.Register<IProxyWebClientFacory, ProxyWebClientFacory>();
            c.Register<IArtifactWebClientFacory, ArtifactWebClientFacory>();
            c.Register<IZipFileWrap, ZipFileWrap>();
            c.Register<IAuthDetailsProvider>(() => this.Login);
            c.Register<ICredentialStorageService, SettingsCredentialStorageService>();
            c.Register<IAuthenticationSettingsWrapper, AuthenticationSettingsWrapper>();
            c.Register<ICredentialCache, PersistentCredentialCache>();
            c.Register<IClearDataSettingsWrapper, ClearDataSettingsWrapper>();
            c.Register<IConnectionTestService, ConnectionTestService>();
            c.Register<ISettingsFileParser, SettingsFileParser>();
            c.Register<IProcessWrap>(() => this.CadProgram);
            c.Register<IChangelogService, ChangelogService>();
            c.Register<IUpdateService, LanleVia.Click2CAD.Model.UpdateService>();
            c.Register<X509Certificate2>(() => X509Certificate2Helper.LoadFromExecutable(typeof(ApplicationService).Assembly.Location));
            // Only the public half of TestKey is exported (ToXmlString(false)). The services thus
            // check signatures against the key that Sign uses.
            c.Register<RSA>(() => RSAHelper.LoadFromXml(TestKey.ToXmlString(false)));
            // Building inside CreateWith makes Dispatcher the current context during Build.
            // Anything that captures SynchronizationContext.Current then, such as Progress<T>,
            // later posts to Dispatcher's thread.
            c.Register<IRequestPipeline>(() => CreateWith(this.Dispatcher, () => new PipelineBuilder().UseConfiguration(ConfigurePipeline).Build<RequestPipeline>(c)));
        }

        /// <summary>
        /// The tests' own key pair, made for this run; its public half stands where ViewModelLocator
        /// hands the product's key.
        /// </summary>
        private static readonly RSACryptoServiceProvider TestKey = new RSACryptoServiceProvider(2048);

        /// <summary>
        /// Reads the string named public_key from the resources embedded in the assembly that holds
        /// ApplicationService.
        /// </summary>
        public static string PublicKey => new ResourceManager("LanleVia.Click2CAD.Properties.Resources", typeof(ApplicationService).Assembly).GetString("public_key");

        /// <summary>
        /// The settings class is found by name through reflection; Default is a static property,
        /// hence the null target in GetValue.
        /// </summary>
        public static ApplicationSettingsBase Settings => (ApplicationSettingsBase)typeof(ApplicationService).Assembly.GetType("LanleVia.Click2CAD.Properties.Settings").GetProperty("Default").GetValue(null);

        public SimpleIoc Container { get; } = new SimpleIoc();

        /// <summary>
        /// Stands in for the dispatcher that the program makes its pipeline on.
        /// </summary>
        public QueuedContext Dispatcher { get; } = new QueuedContext();

        public FakeClipboard Clipboard { get; } = new FakeClipboard();

        public FakeLogin Login { get; } = new FakeLogin();

        public RecordingProcess CadProgram { get; } = new RecordingProcess();

        /// <summary>
        /// SimpleIoc hands back one cached instance per type by default, so repeated calls share
        /// state.
        /// </summary>
        public T Get<T>() => this.Container.GetInstance<T>();

        /// <summary>
        /// The steps of ViewModelLocator.ConfigurePipeline, in its order.
        /// </summary>
        private static IPipelineBuilder ConfigurePipeline(IPipelineBuilder builder)
        {
            builder.UseAsyncHttpConfirmation();
            builder.UseTokenVerification();
            builder.UseArtifactVersionVerification();
            builder.UseDownloader();
            builder.UseFileMapping();
            builder.UseZipFileDecompression();
            builder.UseArtifactVerification();
            builder.UseInsertion();
            return builder;
        }

        /// <summary>
        /// The token's JSON signed with the tests' private key, the signature last.
        /// </summary>
        public static string Sign(object action)
        {
            var json = JsonConvert.SerializeObject(action);
            // RSA PKCS#1 v1.5 signature over the SHA-256 hash of the JSON's UTF-8 bytes, encoded
            // as Base64.
            var signature = Convert.ToBase64String(TestKey.SignData(Encoding.UTF8.GetBytes(json), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            // Drops the closing brace and appends the member, so {"Id":1} becomes
            // {"Id":1,"Signature":"…"}. The signature covers the JSON as it was before the member
            // was added.
            return json.Substring(0, json.Length - 1) + ",\"Signature\":\"" + signature + "\"}";
        }

        /// <summary>
        /// A program Authenticode-signed with a certificate for publisher, issued by a root that
        /// this run makes and trusts, as the vendor's signed programs are.
        /// </summary>
        public static byte[] SignedProgram(string publisher)
        {
            // Each call signs a fresh copy with a random name, so the assembly in use is never
            // touched and calls do not collide.
            var file = Path.Combine(Directory.CreateDirectory(TestEnvironment.Isolate()).FullName, Guid.NewGuid().ToString("N") + ".exe");
            // The assembly that holds FileWrap serves as the executable to sign.
            File.Copy(typeof(FileWrap).Assembly.Location, file);
            // Each call makes a new leaf key. The certificate carries its public half but, like
            // all certificates made here, is signed with TestKey.
            var key = new RSACryptoServiceProvider(2048);
            var signer = new AuthenticodeFormatter { RSA = key, Hash = "SHA256" };
            signer.Certificates.Add(Certificate("CN=" + publisher, key, 2));
            // The signature carries the chain leaf first (serial 2), then the root (serial 1);
            // both name "CN=Test Root" as issuer.
            signer.Certificates.Add(TrustedRoot.Value);
            signer.Sign(file);
            return File.ReadAllBytes(file);
        }

        /// <summary>
        /// Made and imported once per run, on the first read of Value, into the current-user
        /// trusted-root store of Mono's X509StoreManager. It is self-issued and signed with
        /// TestKey, the same key that signs tokens.
        /// </summary>
        private static readonly Lazy<MonoX509.X509Certificate> TrustedRoot = new Lazy<MonoX509.X509Certificate>(() =>
        {
            var root = Certificate("CN=Test Root", TestKey, 1, new BasicConstraintsExtension { CertificateAuthority = true });
            MonoX509.X509StoreManager.NewCurrentUser.TrustedRoot.Import(root);
            return root;
        });

        /// <summary>
        /// Every certificate from here has "CN=Test Root" as issuer, is signed with TestKey
        /// whatever key it certifies, and is valid from a day before now to a day after. Given
        /// subject "CN=Test Root" and TestKey, the result is the self-signed root.
        /// </summary>
        private static MonoX509.X509Certificate Certificate(string subject, RSA key, byte serialNumber, params MonoX509.X509Extension[] extensions)
        {
            var builder = new MonoX509.X509CertificateBuilder(3)
            {
                SerialNumber = new[] { serialNumber },
                IssuerName = "CN=Test Root",
                SubjectName = subject,
                SubjectPublicKey = key,
                NotBefore = DateTime.UtcNow.AddDays(-1),
                NotAfter = DateTime.UtcNow.AddDays(1),
                Hash = "SHA256"
            };
            builder.Extensions.AddRange(extensions);
            return new MonoX509.X509Certificate(builder.Sign(TestKey));
        }

        /// <summary>
        /// Progress&lt;T&gt; posts to the context it is made in.
        /// </summary>
        private static T CreateWith<T>(SynchronizationContext context, Func<T> create)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                return create();
            }
            finally
            {
                // Restoring in finally puts the caller's context back even when create throws.
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        /// <summary>
        /// Runs what is posted to it one after another, in order, on a thread of its own, as the
        /// program's dispatcher does.
        /// </summary>
        internal sealed class QueuedContext : SynchronizationContext
        {
            private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
            private readonly Thread thread;

            public QueuedContext()
            {
                // A background thread, because the queue is never completed: the loop blocks
                // forever and must not keep the test process alive.
                this.thread = new Thread(() =>
                {
                    foreach (var action in this.queue.GetConsumingEnumerable())
                        action();
                }) { IsBackground = true };
                this.thread.Start();
            }

            /// <summary>
            /// Lets a test check that a callback ran on this context's thread.
            /// </summary>
            public bool IsCurrent => Thread.CurrentThread == this.thread;

            /// <summary>
            /// Post only enqueues and returns at once; actions run in the order they were posted.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => this.queue.Add(() => d(state));

            /// <summary>
            /// Runs d after all that was posted before it, and waits for it.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state)
            {
                using (var done = new ManualResetEventSlim())
                {
                    this.queue.Add(() =>
                    {
                        d(state);
                        done.Set();
                    });
                    // Send must not be called from this context's own thread. The action would
                    // queue behind the one running, and Wait would never return.
                    done.Wait();
                }
            }
        }

        internal sealed class FakeClipboard : IClipboardWatcher
        {
            public event EventHandler<ClipboardChangedEventArgs> ClipboardChanged;

            /// <summary>
            /// Raises ClipboardChanged at once, on the caller's thread and with a null sender, as
            /// if that data had just been copied; nothing is kept.
            /// </summary>
            public void Copy(ClipboardFormat format, object data) => this.ClipboardChanged?.Invoke(null, new ClipboardChangedEventArgs(format, data));
        }

        internal sealed class FakeLogin : IAuthDetailsProvider
        {
            public AuthDetails Answer { get; set; }

            public ConcurrentQueue<string> Asked { get; } = new ConcurrentQueue<string>();

            public AuthDetails GetAuthenticationDetails(Uri uri, ServerType serverType)
            {
                this.Asked.Enqueue(serverType + " " + uri.Host);
                // Every prompt gets the same Answer, whatever server is asked.
                return this.Answer;
            }

            public static AuthDetails Details(string user, string password, bool remember) => new AuthDetails(user, password.ToSecureString(), remember);
        }

        internal sealed class RecordingProcess : IProcessWrap
        {
            public ConcurrentQueue<string> Started { get; } = new ConcurrentQueue<string>();

            public Process Start(string fileName, string arguments)
            {
                this.Started.Enqueue(fileName + " " + arguments);
                // Nothing is launched, and callers receive null instead of a Process.
                return null;
            }
        }
    }
}
