/*
 * Allowed values of the meta name attribute; XmlSerializer reads and writes these member names
 * verbatim, rejecting others.
 */
namespace LanleVia.UpdateService.Xml
{
    public enum ChangelogMetaName
    {
        product_vendor,

        product_name,

        product_latestversion,

        creator,

        creationdate,

        creationtime,
    }

    public enum ChangesetMetaName
    {
        product_version,

        product_published,

        download_url,
    }
}
