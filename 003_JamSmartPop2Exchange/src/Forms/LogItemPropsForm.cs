/*
 * Shows one log entry in a small read-only tool window: time, type icon and translated type name,
 * account, sender, subject, recipient and the message text. The form is built either from a single
 * entry, with the stepping buttons hidden, or from an index-to-data callback plus a list count. In
 * the second case Init fetches the data for the current index every time it runs. The buttons and
 * the Up and Down keys move that index within the list bounds, raise PropertyChangedEvent with the
 * new index, and then refresh the controls through Init.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jam.ComponentModel;
using Jam.IO;
using Jam.SmartPop2Exchange.Data;
using Jam.SmartPop2Exchange.WPF;
using Jam.Utils;

namespace Jam.SmartPop2Exchange.Forms
{
    public class LogItemPropsForm : Form
    {
        /// <summary>
        /// Data currently shown; when a callback is set, Init replaces it on each refresh.
        /// </summary>
        private Sp2eLogData m_MessageLog;
        /// <summary>
        /// Index into the caller's list; forward moves it toward 0, backward toward m_ListCount -
        /// 1.
        /// </summary>
        private int m_DisplayedLogListEntryID;
        /// <summary>
        /// Null for the single-entry constructor, which stops Init from fetching again.
        /// </summary>
        private readonly Func<int, Sp2eLogData> m_GetLogItemForIndexFunc;
        /// <summary>
        /// Stays 0 for the single-entry constructor, where stepping is not used.
        /// </summary>
        private readonly int m_ListCount;

        private IContainer components;
        private ToolTip toolTip;
        private ContextMenuStrip contextMenuStripLogMessage;
        private ToolStripMenuItem copyToolStripMenuItem;
        private BackgroundWorker backgroundWorkerBackupPath;
        private TextBox tBLogTime;
        private Label lLogTime;
        private Label lMessage;
        private RichTextBox rTBLogItemProp;
        private Button bForwardMail;
        private Button bBackward;
        private Label lType;
        private TextBox tBType;
        private Label lSubject;
        private TextBox tBSubject;
        private Label lRcpt;
        private TextBox tBSender;
        private Label lSender;
        private TextBox tBRcpt;
        private Label lAccount;
        private TextBox tbAccount;
        private PictureBox pbIcon;
        private Label lAccountType;
        private TextBox tbAccountType;

        /// <summary>
        ///   Triggers if user clicked on backward or forward button.
        ///   Gets the log item which is before or after the selected one
        /// </summary>
        public event EventHandler<IntEventArgs> PropertyChangedEvent;

        private LogItemPropsForm()
        {
            InitializeComponent();
        }

        public LogItemPropsForm(Sp2eLogEntry pEntry) : this()
        {
            // When the entry has no attached data object, one is built from the entry so Init
            // always has fields to show.
            if (pEntry.Data != null)
                m_MessageLog = pEntry.Data;
            else
                m_MessageLog = new Sp2eLogData(pEntry);
            bForwardMail.Visible = false;
            bBackward.Visible = false;
            Init();
        }
        
        
        public LogItemPropsForm(Func<int, Sp2eLogData> pGetLogItemForIndex, int pInitialIndex, int pListCount) : this()
        {
            m_ListCount = pListCount;
            m_DisplayedLogListEntryID = pInitialIndex;
            m_GetLogItemForIndexFunc = pGetLogItemForIndex;
            Init();
        }

        private void Init()
        {
            // Fetching again here lets navigation show the entry at the new index.
            if (m_GetLogItemForIndexFunc != null)
                m_MessageLog = m_GetLogItemForIndexFunc(m_DisplayedLogListEntryID);

            // If nothing is found, the controls keep whatever they showed before.
            if (m_MessageLog == null)
                return;

            // Long date and long time joined by a space, both in the current culture's format.
            tBLogTime.Text = m_MessageLog.EventTime.ToLongDateString() + " " +
                             m_MessageLog.EventTime.ToLongTimeString();
            //icon
            pbIcon.Image = Sp2eLogImageCell.GetIconForType(m_MessageLog.LogType);
            //type
            tBType.Text = RemoteResource.Default.GetEnumTranslation(typeof (EventLogEntryType),
                                                                    m_MessageLog.LogType.ToString());
            //account
            tbAccount.Text = m_MessageLog.AccountName;
            tbAccountType.Text = m_MessageLog.AccountType.ToString();

            //received
            tBSender.Text = m_MessageLog.Sender;
            tBSubject.Text = m_MessageLog.MessageSubject;
            //sent
            tBRcpt.Text = m_MessageLog.Recipient;

            //logMessage
            rTBLogItemProp.Text = m_MessageLog.LogMessage;
        }

        private void ForwardMail_Click(object sender, EventArgs e)
        {
            SelectNextMail();
            Init();
        }

        private void Backward_Click(object sender, EventArgs e)
        {
            SelectPreviousMail();
            Init();
        }

        /// <summary>
        /// Tells subscribers the new index; with no subscribers it does nothing.
        /// </summary>
        private void NextPropertyItem(IntEventArgs e)
        {
            if (PropertyChangedEvent != null)
                PropertyChangedEvent(this, e);
        }

        private void SelectNextMail()
        {
            // Stepping stops at 0: no index change and no event, though Init still shows the same
            // index again.
            if (m_DisplayedLogListEntryID > 0)
            {
                m_DisplayedLogListEntryID--;
                NextPropertyItem(new IntEventArgs(m_DisplayedLogListEntryID));
            }
        }

        private void SelectPreviousMail()
        {
            // Example: with m_ListCount 5, index 3 becomes 4 and the event fires, while index 4
            // stays at 4.
            if (m_DisplayedLogListEntryID < m_ListCount - 1)
            {
                m_DisplayedLogListEntryID++;
                NextPropertyItem(new IntEventArgs(m_DisplayedLogListEntryID));
            }
        }


        /// <summary>
        /// The Up and Down keys step like the forward and backward buttons and show the new entry.
        /// </summary>
        private void LogItemPropsForm_KeyUp(object sender, KeyEventArgs e)
        {
            // Up maps to forward, toward a lower index, and Down maps to backward, toward a higher
            // one.
            if (e.KeyCode == Keys.Escape)
                Close();
            if (e.KeyCode == Keys.Up)
                ForwardMail_Click(sender, e);
            if (e.KeyCode == Keys.Down)
                Backward_Click(sender, e);
        }

        private void rTBLogItemProp_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            Files.ExecUrl(e.LinkText);
        }

        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Clipboard calls throw ExternalException when the clipboard cannot be written,
                // for example while another process holds it open.
                Clipboard.SetData(DataFormats.StringFormat, rTBLogItemProp.Text);
            }
            catch (ExternalException)
            {
                MessageBox.Show(Properties.Resources.LogItemPropsForm_copyToolStripMenuItem_Click_Failed_to_set_text_to_clipboard_);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the tooltip and context menu created with it, so disposing it
            // releases them too.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sizes, positions and texts come from the form's resource file through ApplyResources;
        /// event handlers for the buttons, link clicks, the copy item and KeyUp are attached here.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LogItemPropsForm));
            toolTip = new ToolTip(components);
            contextMenuStripLogMessage = new ContextMenuStrip(components);
            copyToolStripMenuItem = new ToolStripMenuItem();
            backgroundWorkerBackupPath = new BackgroundWorker();
            tBLogTime = new TextBox();
            lLogTime = new Label();
            lMessage = new Label();
            rTBLogItemProp = new RichTextBox();
            bForwardMail = new Button();
            bBackward = new Button();
            lType = new Label();
            tBType = new TextBox();
            lSubject = new Label();
            tBSubject = new TextBox();
            lRcpt = new Label();
            tBSender = new TextBox();
            lSender = new Label();
            tBRcpt = new TextBox();
            lAccount = new Label();
            tbAccount = new TextBox();
            pbIcon = new PictureBox();
            lAccountType = new Label();
            tbAccountType = new TextBox();
            contextMenuStripLogMessage.SuspendLayout();
            ((ISupportInitialize)pbIcon).BeginInit();
            SuspendLayout();
            // 
            // contextMenuStripLogMessage
            // 
            contextMenuStripLogMessage.Items.AddRange(new ToolStripItem[] { copyToolStripMenuItem });
            contextMenuStripLogMessage.Name = "contextMenuStripLogMessage";
            resources.ApplyResources(contextMenuStripLogMessage, "contextMenuStripLogMessage");
            // 
            // copyToolStripMenuItem
            // 
            resources.ApplyResources(copyToolStripMenuItem, "copyToolStripMenuItem");
            copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            copyToolStripMenuItem.Click += copyToolStripMenuItem_Click;
            // 
            // tBLogTime
            // 
            tBLogTime.BackColor = Color.White;
            tBLogTime.BorderStyle = BorderStyle.None;
            tBLogTime.Cursor = Cursors.No;
            resources.ApplyResources(tBLogTime, "tBLogTime");
            tBLogTime.Name = "tBLogTime";
            // 
            // lLogTime
            // 
            resources.ApplyResources(lLogTime, "lLogTime");
            lLogTime.Name = "lLogTime";
            // 
            // lMessage
            // 
            resources.ApplyResources(lMessage, "lMessage");
            lMessage.Name = "lMessage";
            // 
            // rTBLogItemProp
            // 
            resources.ApplyResources(rTBLogItemProp, "rTBLogItemProp");
            rTBLogItemProp.AutoWordSelection = true;
            rTBLogItemProp.BackColor = Color.White;
            rTBLogItemProp.BorderStyle = BorderStyle.FixedSingle;
            rTBLogItemProp.ContextMenuStrip = contextMenuStripLogMessage;
            rTBLogItemProp.Name = "rTBLogItemProp";
            rTBLogItemProp.ReadOnly = true;
            rTBLogItemProp.LinkClicked += rTBLogItemProp_LinkClicked;
            // 
            // bForwardMail
            // 
            resources.ApplyResources(bForwardMail, "bForwardMail");
            bForwardMail.BackColor = SystemColors.Control;
            bForwardMail.Name = "bForwardMail";
            bForwardMail.UseVisualStyleBackColor = false;
            bForwardMail.Click += ForwardMail_Click;
            // 
            // bBackward
            // 
            resources.ApplyResources(bBackward, "bBackward");
            bBackward.BackColor = SystemColors.Control;
            bBackward.Name = "bBackward";
            bBackward.UseVisualStyleBackColor = false;
            bBackward.Click += Backward_Click;
            // 
            // lType
            // 
            resources.ApplyResources(lType, "lType");
            lType.Name = "lType";
            // 
            // tBType
            // 
            tBType.BackColor = Color.White;
            tBType.BorderStyle = BorderStyle.None;
            resources.ApplyResources(tBType, "tBType");
            tBType.Name = "tBType";
            tBType.ReadOnly = true;
            // 
            // lSubject
            // 
            resources.ApplyResources(lSubject, "lSubject");
            lSubject.Name = "lSubject";
            // 
            // tBSubject
            // 
            resources.ApplyResources(tBSubject, "tBSubject");
            tBSubject.BackColor = Color.White;
            tBSubject.BorderStyle = BorderStyle.None;
            tBSubject.Name = "tBSubject";
            tBSubject.ReadOnly = true;
            // 
            // lRcpt
            // 
            resources.ApplyResources(lRcpt, "lRcpt");
            lRcpt.Name = "lRcpt";
            // 
            // tBSender
            // 
            resources.ApplyResources(tBSender, "tBSender");
            tBSender.BackColor = Color.White;
            tBSender.BorderStyle = BorderStyle.None;
            tBSender.Name = "tBSender";
            tBSender.ReadOnly = true;
            // 
            // lSender
            // 
            resources.ApplyResources(lSender, "lSender");
            lSender.Name = "lSender";
            // 
            // tBRcpt
            // 
            resources.ApplyResources(tBRcpt, "tBRcpt");
            tBRcpt.BackColor = Color.White;
            tBRcpt.BorderStyle = BorderStyle.None;
            tBRcpt.Name = "tBRcpt";
            tBRcpt.ReadOnly = true;
            // 
            // lAccount
            // 
            resources.ApplyResources(lAccount, "lAccount");
            lAccount.Name = "lAccount";
            // 
            // tbAccount
            // 
            tbAccount.BackColor = Color.White;
            tbAccount.BorderStyle = BorderStyle.None;
            resources.ApplyResources(tbAccount, "tbAccount");
            tbAccount.Name = "tbAccount";
            tbAccount.ReadOnly = true;
            // 
            // pbIcon
            // 
            pbIcon.BackColor = Color.Transparent;
            resources.ApplyResources(pbIcon, "pbIcon");
            pbIcon.Name = "pbIcon";
            pbIcon.TabStop = false;
            // 
            // lAccountType
            // 
            resources.ApplyResources(lAccountType, "lAccountType");
            lAccountType.Name = "lAccountType";
            // 
            // tbAccountType
            // 
            tbAccountType.BackColor = Color.White;
            tbAccountType.BorderStyle = BorderStyle.None;
            resources.ApplyResources(tbAccountType, "tbAccountType");
            tbAccountType.Name = "tbAccountType";
            tbAccountType.ReadOnly = true;
            // 
            // LogItemPropsForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            Controls.Add(lAccountType);
            Controls.Add(tbAccountType);
            Controls.Add(pbIcon);
            Controls.Add(lAccount);
            Controls.Add(tbAccount);
            Controls.Add(tBLogTime);
            Controls.Add(lLogTime);
            Controls.Add(lMessage);
            Controls.Add(rTBLogItemProp);
            Controls.Add(bForwardMail);
            Controls.Add(bBackward);
            Controls.Add(lType);
            Controls.Add(tBType);
            Controls.Add(lSubject);
            Controls.Add(tBSubject);
            Controls.Add(lRcpt);
            Controls.Add(tBSender);
            Controls.Add(lSender);
            Controls.Add(tBRcpt);
            DoubleBuffered = true;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            Name = "LogItemPropsForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            KeyUp += LogItemPropsForm_KeyUp;
            contextMenuStripLogMessage.ResumeLayout(false);
            ((ISupportInitialize)pbIcon).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
