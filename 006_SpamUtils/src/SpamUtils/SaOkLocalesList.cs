/*
 * Keeps one shared list of six scripts, each with a config code, and converts the selection to and
 * from a space-separated config string. The constructor hooks item change events before adding the
 * items, so every Selected change on an entry is raised again as a Reset collection change.
 * OnCollectionChanged calls each subscriber directly, or posts a Reset to the subscriber's
 * dispatcher when that subscriber belongs to another thread. When nothing is selected, the first
 * entry, "en", is selected.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Text;
using SpamUtils.Properties;

namespace SpamUtils
{
    public sealed class SaOkLocalesList : ObservableCollection<SaOkLocalesData>
    {
        private static readonly SaOkLocalesList cInstance = new SaOkLocalesList();

        public static SaOkLocalesList Instance { get { return cInstance; } }

        private SaOkLocalesList()
        {
            // Subscribed before the Add calls so the Add branch below hooks each added entry's
            // PropertyChanged.
            CollectionChanged += SaOkLocalesListCollectionChanged;
            Add(new SaOkLocalesData(Resources.SaOkLocalesList_SaOkLocalesList_Western, "en"));
            Add(new SaOkLocalesData(Resources.SaOkLocalesList_SaOkLocalesList_Japanese, "ja"));
            Add(new SaOkLocalesData(Resources.SaOkLocalesList_SaOkLocalesList_Korean, "ko"));
            Add(new SaOkLocalesData(Resources.SaOkLocalesList_SaOkLocalesList_Cyrillic, "ru"));
            Add(new SaOkLocalesData(Resources.SaOkLocalesList_SaOkLocalesList_Thai, "th"));
            Add(new SaOkLocalesData(Resources.SaOkLocalesList_SaOkLocalesList_Chinese, "zh"));
            // All entries start unselected, so this selects "en".
            CheckDefaultSelection();
        }

        private void CheckDefaultSelection()
        {
            if (this.All(item => !item.Selected))
            {
                this.First().Selected = true;
            }
        }

        /// <summary>
        /// A value that names a known script replaces the selection, the default one of Reset
        /// included; one that names none leaves it as it is. Unknown codes and repeats are
        /// ignored; "ja ru " selects Japanese and Cyrillic only.
        /// </summary>
        public static void Parse(string pConfigValueString)
        {
            // An empty or all-space string yields no codes, so nothing changes.
            string[] lLocales = pConfigValueString.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            if (Instance.Any(item => lLocales.Contains(item.ConfigValue)))
            {
                foreach (SaOkLocalesData lData in Instance)
                {
                    // Each change here and below raises PropertyChanged on the entry, and so a
                    // Reset on the list.
                    lData.Selected = false;
                }
            }
            foreach (string lLocale in lLocales)
            {
                foreach (SaOkLocalesData lData in Instance)
                {
                    if (lData.ConfigValue.Equals(lLocale))
                    {
                        lData.Selected = true;
                    }
                }
            }
        }

        public static void Reset()
        {
            foreach (SaOkLocalesData lData in Instance)
            {
                lData.Selected = false;
            }
            // Leaves "en" as the only selection.
            Instance.CheckDefaultSelection();
        }

        public string BuildConfigValue()
        {
            return ToString();
        }

        /// <summary>
        /// A change to any property of any entry, not only Selected, becomes a Reset. One Selected
        /// change raises two Resets, because the entry raises two notifications.
        /// </summary>
        public void SaOkLocalesDataPropertyChanged(object pSender, System.ComponentModel.PropertyChangedEventArgs pEvent)
        {
            var lArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            OnCollectionChanged(lArgs);
        }

        public void SaOkLocalesListCollectionChanged(object pSender, NotifyCollectionChangedEventArgs pEvent)
        {
            if (pEvent.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (SaOkLocalesData lData in pEvent.OldItems)
                {
                    lData.PropertyChanged -= SaOkLocalesDataPropertyChanged;
                }
            }
            else
                if (pEvent.Action == NotifyCollectionChangedAction.Add)
                {
                    foreach (SaOkLocalesData lData in pEvent.NewItems)
                    {
                        lData.PropertyChanged += SaOkLocalesDataPropertyChanged;
                    }
                }
        }

        public override string ToString()
        {
            StringBuilder lBuilder = new StringBuilder();
            // Order follows the list, not the parsed string, and each code keeps a trailing space.
            // With "ru" and "ja" selected this gives "ja ru ", which Parse reads back.
            foreach (SaOkLocalesData lData in Items)
            {
                if (lData.Selected)
                {
                    lBuilder.Append(lData.ConfigValue + " ");
                }
            }
            return lBuilder.ToString();
        }

        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs pEvent)
        {
            var lHandler = CollectionChanged;
            if (lHandler != null)
            {
                foreach (NotifyCollectionChangedEventHandler nh in lHandler.GetInvocationList())
                {
                    // Handlers owned by a DispatcherObject, such as WPF controls, may only run on
                    // that object's thread.
                    var lDispatcherObject = nh.Target as System.Windows.Threading.DispatcherObject;
                    if (lDispatcherObject != null)
                    {
                        System.Windows.Threading.Dispatcher lDispatcher = lDispatcherObject.Dispatcher;
                        if (lDispatcher != null && !lDispatcher.CheckAccess())
                        {
                            NotifyCollectionChangedEventHandler lTarget = nh;
                            // The handler is copied into a local for the closure. The posted call
                            // gets a new Reset argument instead of pEvent and runs later at
                            // DataBind priority on the owner's thread, without the original change
                            // details.
                            lDispatcher.BeginInvoke((Action)(() => lTarget(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset))), System.Windows.Threading.DispatcherPriority.DataBind);
                            continue;
                        }
                    }
                    // Handlers without a dispatcher, or already on its thread, run at once with
                    // the original arguments.
                    nh(this, pEvent);
                }
            }
        }
    }
}
