using System;
using System.Windows.Forms;
using Jam.IO;

namespace Jam.Forms.CheckForUpdate
{
    /// <summary>
    /// The update dialog: the installed product and version, and a link to the product page, where
    /// the newest version is offered.
    /// </summary>
    public class CheckForUpdate : Form
    {
        #region Constructors

        private CheckForUpdate()
        {
            Text = JamUtilsCore.CoreObject.Product;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            var lPanel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(12) };
            lPanel.Controls.Add(new Label { AutoSize = true, Text = JamUtilsCore.CoreObject.Product + " " + JamUtilsCore.CoreObject.Version });
            var lLink = new LinkLabel { AutoSize = true, Text = JamUtilsCore.CoreObject.ProductPage };
            lLink.LinkClicked += (pSender, pEvent) => Files.ExecUrl(JamUtilsCore.CoreObject.ProductPage);
            lPanel.Controls.Add(lLink);
            var lClose = new Button { Text = "OK", DialogResult = DialogResult.OK };
            lPanel.Controls.Add(lClose);
            AcceptButton = lClose;
            Controls.Add(lPanel);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the dialog modally over the window of that handle.
        /// </summary>
        public static DialogResult ShowDialog(IntPtr pOwner)
        {
            using (var lDialog = new CheckForUpdate())
                return lDialog.ShowDialog(NativeWindow.FromHandle(pOwner));
        }

        #endregion
    }
}
