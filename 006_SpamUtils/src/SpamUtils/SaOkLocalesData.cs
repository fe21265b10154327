/*
 * Holds one selectable script entry: a fixed display name and config code, plus a Selected flag.
 * Changing the flag raises change notifications for Selected and for CanBeEnabled, whose value
 * depends on how many entries of the shared SaOkLocalesList are selected.
 */
using System;
using System.Linq;
using System.ComponentModel;

namespace SpamUtils
{
    public class SaOkLocalesData : INotifyPropertyChanged
    {
        private readonly string m_ConfigValue;
        private readonly string m_DisplayName;
        private bool m_Selected;

        public SaOkLocalesData(string pDisplayName, string pConfigValue)
        {
            m_DisplayName = pDisplayName;
            m_ConfigValue = pConfigValue;
        }

        public bool CanBeEnabled
        {
            get
            {
                // The only selected entry reports false and every other entry reports true; with
                // two or more selected, all report true. Example: with only "en" selected, "en"
                // gives false and the other five give true.
                if (SaOkLocalesList.Instance.Count(item => item.Selected) > 1)
                {
                    return true;
                }
                return !Selected;
            }
        }

        public string ConfigValue
        {
            get { return m_ConfigValue; }
        }

        public string DisplayName
        {
            get { return m_DisplayName; }
        }

        public bool Selected
        {
            get { return m_Selected; }
            set
            {
                if (value != m_Selected)
                {
                    m_Selected = value;
                    OnPropertyChanged("Selected");
                    // Raised here because CanBeEnabled reads Selected.
                    OnPropertyChanged("CanBeEnabled");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public override string ToString()
        {
            return m_DisplayName;
        }

        protected virtual void OnPropertyChanged(string pPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(pPropertyName));
            }
        }
    }
}
