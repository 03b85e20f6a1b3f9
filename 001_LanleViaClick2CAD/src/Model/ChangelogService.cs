using System.Threading.Tasks;

namespace LanleVia.Click2CAD.Model
{
    /// <summary>
    /// Fetches the changelog of the versions newer than this one from the update server, whose
    /// 404 means there is no update.
    /// </summary>
    public class ChangelogService : IChangelogService
    {
        private readonly IApplicationService applicationService;
        private readonly IProxyWebClientFacory webClientFactory;

        public ChangelogService(IApplicationService applicationService, IProxyWebClientFacory webClientFactory)
        {
            this.applicationService = applicationService;
            this.webClientFactory = webClientFactory;
        }

        public async Task<string> GetChangelogAsync()
        {
            var address = string.Format(Properties.Settings.Default.ChangelogUrl, this.applicationService.LegacyProductName, this.applicationService.ProductVersion);
            using (var webClient = this.webClientFactory.New())
            {
                return await webClient.DownloadStringTaskAsync(address);
            }
        }
    }
}
