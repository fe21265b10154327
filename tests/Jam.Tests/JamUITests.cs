using System.Reflection;
using System.Windows.Forms;
using Jam.ComponentModel;
using Jam.Reflection;
using Jam.UI.Commands;
using Jam.UI.Logging;
using Jam.UI.Preferences;
using Xunit;

namespace Jam.Tests
{
    /// <summary>
    /// The pieces of Jam.UI that are not WPF (the rest does not run under Mono).
    /// </summary>
    public class JamUITests
    {
        private static string Description<TEnum>(TEnum pValue)
        {
            return typeof(TEnum).GetField(pValue.ToString()).GetCustomAttribute<LocalizedDescriptionAttribute>().Description;
        }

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

        [Fact]
        public void LogSizesAndFilters_HaveTheirLocalizedNames()
        {
            Assert.Equal("All entries", Description(LogLoadSize.Full));
            Assert.Equal("1,000 entries", Description(LogLoadSize.VerySmall));
            Assert.Equal("Warnings and errors", Description(MessageFilter.WarningsAndErrors));
        }

        [Fact]
        public void DelegateCommand_ExecutesWhenItCan()
        {
            object lParameter = null;
            var lCommand = new DelegateCommand(pParameter => lParameter = pParameter, pParameter => pParameter != null);
            Assert.False(lCommand.CanExecute(null));
            Assert.True(lCommand.CanExecute(3));
            lCommand.Execute(3);
            Assert.Equal(3, lParameter);
            var lCalls = 0;
            var lPlain = new DelegateCommand(() => lCalls++);
            Assert.True(lPlain.CanExecute(null));
            lPlain.Execute("ignored");
            Assert.Equal(1, lCalls);
        }
    }
}
