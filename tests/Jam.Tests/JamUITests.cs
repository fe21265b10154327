using System.Windows.Forms;
using Jam.Reflection;
using Jam.UI.Preferences;
using Xunit;

namespace Jam.Tests
{
    /// <summary>
    /// The pieces of Jam.UI that are not WPF (the rest does not run under Mono).
    /// </summary>
    public class JamUITests
    {
        [Fact]
        public void WinFormsPreferences_RestoreAFormsPlacement()
        {
            using (var lForm = new Form { StartPosition = FormStartPosition.Manual })
            {
                lForm.SetBounds(40, 30, 420, 310);
                WinFormsWindowPreferences.SaveWindowLocation(lForm, "JamTestForm");
            }
            // A later run reads the settings from their file again.
            ReflectionUtils.UserSettings.Reload();
            using (var lForm = new Form { StartPosition = FormStartPosition.Manual })
            {
                WinFormsWindowPreferences.LoadWindowLocation(lForm, "JamTestForm");
                Assert.Equal(new System.Drawing.Rectangle(40, 30, 420, 310), lForm.Bounds);
            }
        }
    }
}
