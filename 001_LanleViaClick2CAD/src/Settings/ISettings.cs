/*
 * A settings group that raises PropertyChanged and persists itself through Save.
 */
using System.ComponentModel;

namespace LanleVia.Click2CAD.Settings
{
    public interface ISettings : INotifyPropertyChanged
    {
        void Save();
    }
}
