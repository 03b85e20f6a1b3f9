using System.Threading.Tasks;

namespace LanleVia.Click2CAD.Model
{
    public interface IChangelogService
    {
        /// <summary>
        /// The changelog XML of the newer versions, or null when there is no update.
        /// </summary>
        Task<string> GetChangelogAsync();
    }
}
