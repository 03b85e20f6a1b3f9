using System;

namespace LanleVia.Click2CAD.Model
{
    /// <summary>
    /// The program's shortcut, "Click2CAD.lnk", in a special folder such as Startup.
    /// </summary>
    public interface IShortcutService
    {
        bool ShortcutExists(Environment.SpecialFolder folder);

        void CreateShortcut(Environment.SpecialFolder folder, string arguments);

        void DeleteShortcut(Environment.SpecialFolder folder);
    }
}
