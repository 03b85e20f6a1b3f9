/*
 * Answers IsPartsAssembly for the settings file at the given path.
 */
namespace LanleVia.Click2CAD.Model.DirectInsertServices
{
    public interface ISettingsFileParser
    {
        bool IsPartsAssembly(string settingsFilePath);
    }
}
