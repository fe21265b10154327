/*
 * Holds one log record as an object that COM clients can use and that can be serialized to XML,
 * built on a Windows event log adapter base. The constructor that takes an Sp2eLogEntry copies its
 * message and creation time and maps its level onto one of three entry types. The mail details
 * (account, sender, recipient, subject, message ID) are plain properties set separately. ToString
 * writes a tab-separated text whose layout depends on whether the entry is an error.
 */
using Jam.Diagnostics.Logging.WindowsEventLog;
using System;
using System.Linq;
using System.Text;
using Jam.Diagnostics;
using Jam.Interop;
using System.Xml.Serialization;
using System.ComponentModel;
using Jam.SmartPop2Exchange.WPF;
using Jam.SmartPop2Exchange.Forms;
using System.Runtime.InteropServices;

namespace Jam.SmartPop2Exchange.Data
{
    [Guid("48655EB5-A5EF-4DC8-BFCB-8A91D7F5125F")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisibleAttribute(true)]
    [Serializable]
    public class Sp2eLogData : LogObjectAdapterWindowsEventLog
    {
        private string m_AccountName;
        private string m_AccountGUID;
        private DateTime m_EventTime;
        private string m_MessageSubject;
        private string m_MessageID;
        private string m_Sender;
        private string m_Recipient;
        private AccountType m_AccountType;
        /// <summary>
        /// Public parameterless constructor, which XmlSerializer needs; every mail field keeps its
        /// default until set.
        /// </summary>
        public Sp2eLogData()
        {
        }
        public Sp2eLogData(Sp2eLogEntry pEntry)
        {
            LogMessage = pEntry.Message;
            // TimeCreated is nullable; when it has no value, LogTime is left as the base class has
            // it.
            if (pEntry.TimeCreated != null)
            {
                LogTime = pEntry.TimeCreated.Value;
            }
            // Critical and Error both become Error, Warning stays Warning, and every other level
            // becomes Information.
            switch (pEntry.Level)
            {
                case Jam.Diagnostics.Logging.WindowsEventLog.EventLogLevel.Critical:
                case Jam.Diagnostics.Logging.WindowsEventLog.EventLogLevel.Error:
                    // Assigning LogTypeCOM writes through to LogType via COMConverter, so the base
                    // entry type is what actually changes.
                    LogTypeCOM = EventLogEntryTypeCOM.Error;
                    break;
                case Jam.Diagnostics.Logging.WindowsEventLog.EventLogLevel.Warning:
                    LogTypeCOM = EventLogEntryTypeCOM.Warning;
                    break;
                default:
                    LogTypeCOM = EventLogEntryTypeCOM.Information;
                    break;
            }
        }


        /// <summary>
        /// Returns the instance itself and is hidden from XML, COM, search and filtering, so it
        /// adds nothing to serialized or searchable output.
        /// </summary>
        [XmlIgnore()]
        [ComVisible(false)]
        [Jam.Diagnostics.Searchable(false)]
        [Jam.Diagnostics.Filterable(false)]
        public Sp2eLogData Me
        {
            get { return this; }
        }
        public DateTime EventTime
        {
            get { return m_EventTime; }
            set { m_EventTime = value; }
        }

        public AccountType AccountType
        {
            get { return m_AccountType; }
            set { m_AccountType = value; }
        }

        public string Recipient
        {
            get { return m_Recipient; }
            set { m_Recipient = value; }
        }

        public string Sender
        {
            get { return m_Sender; }
            set { m_Sender = value; }
        }

        public string MessageSubject
        {
            get { return m_MessageSubject; }
            set { m_MessageSubject = value; }
        }

        public string MessageID
        {
            get { return m_MessageID; }
            set { m_MessageID = value; }
        }

        public string AccountGUID
        {
            get { return m_AccountGUID; }
            set { m_AccountGUID = value; }
        }

        public string AccountName
        {
            get { return m_AccountName; }
            set { m_AccountName = value; }
        }

        [ComVisible(true)]
        [XmlIgnore()]
        [Browsable(false)]
        public EventLogEntryTypeCOM LogTypeCOM
        {
            // No backing field: each get converts LogType, so LogTypeCOM and LogType can never
            // disagree.
            get { return COMConverter.EnumConvert<EventLogEntryTypeCOM>(LogType); }
            set { LogType = COMConverter.EnumConvert<System.Diagnostics.EventLogEntryType>(value); }
        }

        public override string ToString()
        {
            StringBuilder strBuild = new StringBuilder();
            // Error entries span lines: type, time and source, then optional mail info, then the
            // message on its own tab-indented line.
            if (LogType == System.Diagnostics.EventLogEntryType.Error)
            {
                strBuild.Append(LogType).Append("\t");
                strBuild.Append(LogTime).Append("\t");
                strBuild.AppendLine(LogSource);
                AppendMessageInfo(strBuild);
                strBuild.Append("\t").AppendLine(LogMessage);
            }
            else
            {
                // Other entries stay on one line, with each field followed by a tab; that line
                // only ends with a newline when mail info is appended.
                strBuild.Append(LogType).Append("\t");
                strBuild.Append(LogTime).Append("\t");
                strBuild.Append(LogSource).Append("\t");
                strBuild.Append(LogMessage).Append("\t");
                AppendMessageInfo(strBuild);
            }
            return strBuild.ToString();

        }
        private void AppendMessageInfo(StringBuilder strBuild)
        {
            // All three fields must be non-empty, e.g. Sender "a", Recipient "b", Subject "s"
            // appends "\ta --> b :\ts" plus a newline; otherwise nothing is added.
            if (string.IsNullOrEmpty(this.Sender) == false && string.IsNullOrEmpty(this.Recipient) == false && string.IsNullOrEmpty(this.MessageSubject) == false)
            {
                strBuild.Append("\t").AppendFormat("{0} --> {1} :", this.Sender, this.Recipient);
                strBuild.Append("\t").AppendLine(MessageSubject);
            }
        }
    }
}
