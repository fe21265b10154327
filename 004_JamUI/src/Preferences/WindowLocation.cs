/*
 * Serializable record of a window's saved position, size and state, stored as XML in user
 * settings.
 */
namespace Jam.UI.Preferences
{
    using System.Configuration;

    [SettingsSerializeAs(SettingsSerializeAs.Xml)]
    public class WindowLocation
    {
        public int WindowTop { get; set; }
        public int WindowLeft { get; set; }
        public int WindowHeight { get; set; }
        public int WindowWidth { get; set; }
        public AbstractWindowState WindowState { get; set; }
    }
}
