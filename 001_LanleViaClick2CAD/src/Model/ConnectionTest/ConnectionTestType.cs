/*
 * The kinds of test: a plain connection check or a file download.
 */
namespace LanleVia.Click2CAD.Model.ConnectionTest
{
    public enum ConnectionTestType
    {
        ConnectionTest,
        FileDownloadTest
    }
}
