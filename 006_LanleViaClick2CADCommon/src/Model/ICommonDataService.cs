namespace LanleVia.Click2CAD.Model
{
    /// <summary>
    /// The folders where the program keeps its data.
    /// </summary>
    public interface ICommonDataService
    {
        string GetLocalAppDataPath();

        string GetRoamingAppDataPath();

        void SaveMainWindowHandle();
    }
}
