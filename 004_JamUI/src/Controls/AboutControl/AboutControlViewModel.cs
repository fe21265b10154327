/*
 * Backs an About view with product details, license data and link commands. Most text properties
 * read straight from JamUtilsCore.CoreObject; the license properties consult Armadillo.Instance
 * only when the product type is ReadyToDistribute, and otherwise yield an empty string or null.
 * The constructor builds the query parameters once. OpenLinkCommand and CopyLinkCommand both pass
 * an AboutLinkTypes value to BuildCompleteUrl, which chooses a base address and the parameters for
 * that link type. When launching a link throws a Win32Exception, a message box is shown and the
 * link is copied to the clipboard.
 */
#region Using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Jam.Enumerations;
using Jam.ExtensionMethods;
using Jam.Interfaces.Observables;
using Jam.IO;
using Jam.Observables;
using Jam.Security;
using Jam.UI.Commands;
using Jam.UI.Properties;

#endregion

namespace Jam.UI.Controls.AboutControl
{
    public class AboutControlViewModel : ObservableObject
    {
        /// <summary>
        /// Page and path names appended to the customer-area address in BuildCompleteUrl; the
        /// mailto prefix turns the contact address into a mail URI.
        /// </summary>
        private const string cMailToPrefix = "mailto:";
        private const string cCustomerSubPage = "customers";
        private const string cIndexPhpPage = "index.php";
        private const string cPricesPhpPage = "prices.php";
        private const string cContactPhpPage = "contact.php";

        /// <summary>
        /// Name/value pairs set once in the constructor and copied into a per-call dictionary by
        /// BuildCompleteUrl, so later changes to the core object's values are not picked up.
        /// </summary>
        private readonly KeyValuePair<string, string> m_LanguageParameter;
        private readonly KeyValuePair<string, string> m_ArticleNumberParameter;
        private readonly KeyValuePair<string, string> m_VersionNumberParameter;
        private readonly KeyValuePair<string, string> m_ArticleGroupIdParameter;
        private readonly KeyValuePair<string, string> m_ClientIdParameter;
        private readonly KeyValuePair<string, string> m_MailToSubjectParameter;
        private readonly KeyValuePair<string, string> m_MailToBodyParameter;

        /// <summary>
        /// Cache for the customer-area address, filled on the first read of CustomerAreaLinkText.
        /// </summary>
        private Uri m_CustomerAreaLinkText;
        private ICommand m_OpenLinkCommand;
        private ICommand m_CopyLinkCommand;

        // ------------------------------------------------------- properties -------------------------------------------------------

        public static ProductType ProductType
        {
            get { return JamUtilsCore.CoreObject.ProductType; }
        }

        public static string ProductName
        {
            get { return JamUtilsCore.CoreObject.Product; }
        }

        public static string Edition
        {
            get { return JamUtilsCore.CoreObject.Edition; }
        }

        public static string Version
        {
            // Passes both VersionShort and Version to the resource format, so the resource string
            // decides which of the two appear and how.
            get { return string.Format(CultureInfo.CurrentCulture, Resources.AboutControl_Version, JamUtilsCore.CoreObject.VersionShort, JamUtilsCore.CoreObject.Version); }
        }

        public static string Copyright
        {
            get { return JamUtilsCore.CoreObject.Copyright; }
        }

        public static string HomeLinkText
        {
            get { return JamUtilsCore.CoreObject.Homepage; }
        }

        public static string ProductPageLinkText
        {
            get { return JamUtilsCore.CoreObject.ProductPage; }
        }

        public static string OrderingLinkText
        {
            get { return JamUtilsCore.CoreObject.Ordering; }
        }

        public string CustomerAreaLinkText
        {
            get
            {
                // Built only once from HomeLinkText plus the customers sub path; a Homepage value
                // that changes afterwards is not reflected until a new view model is created.
                if (m_CustomerAreaLinkText.IsNull())
                    m_CustomerAreaLinkText = new Uri(HomeLinkText).AppendSubPath(cCustomerSubPage);

                return m_CustomerAreaLinkText.ToString();
            }
        }

        public static string SupportLinkText
        {
            get { return JamUtilsCore.CoreObject.SupportAddress; }
        }

        public static string ContactMailText
        {
            get { return JamUtilsCore.CoreObject.ProductMailAddress; }
        }

        public static string CustomerId
        {
            get
            {
                // Only ReadyToDistribute products carry an embedded user ID; every other type
                // shows an empty string.
                if (ProductType != ProductType.ReadyToDistribute)
                    return string.Empty;

                return Armadillo.Instance.EmbeddedUserIDAsString();
            }
        }

        public static string InstallationKey
        {
            get
            {
                // As with CustomerId, non ReadyToDistribute products get an empty key instead of a
                // call into Armadillo.
                if (ProductType != ProductType.ReadyToDistribute)
                    return string.Empty;

                string vRet = Armadillo.Instance.ProductKey();

                return vRet;
            }
        }

        public static string TrialRemainingDays
        {
            get
            {
                // -1 stands for "no trial object", so a missing Trial.Instance and a used-up trial
                // both end in the no-days-left text; for example DaysLeft 0 gives that text, while
                // 5 formats the days-left resource with 5.
                int vDaysLeft = -1;
                if (Trial.Instance != null)
                    vDaysLeft = Trial.Instance.DaysLeft;

                if (vDaysLeft <= 0)
                    return Resources.AboutControl_NoDaysLeft;

                return string.Format(CultureInfo.CurrentCulture, Resources.AboutControl_DaysLeft, vDaysLeft);
            }
        }

        public static System.Drawing.Image ProductIcon
        {
            // Falls back to the icon associated with the entry assembly's file when the core
            // object has no image; the result may still be null.
            get { return JamUtilsCore.CoreObject.Image ?? GetAssemblyIcon(); }
        }

        // -------------------------------------------------------- commands --------------------------------------------------------

        public ICommand OpenLinkCommand
        {
            get
            {
                // Created lazily and reused; the command parameter is typed as AboutLinkTypes, so
                // the binding must supply which link to open.
                if (m_OpenLinkCommand == null)
                    m_OpenLinkCommand = new DelegateCommand<AboutLinkTypes>(OpenLink, null);

                return m_OpenLinkCommand;
            }
        }

        public ICommand CopyLinkCommand
        {
            get
            {
                // Same lazy pattern as OpenLinkCommand, but the action only copies the built link
                // to the clipboard.
                if (m_CopyLinkCommand == null)
                    m_CopyLinkCommand = new DelegateCommand<AboutLinkTypes>(CopyLink, null);

                return m_CopyLinkCommand;
            }
        }

        public static ICommand CheckForUpdateCommand
        {
            get { return PredefinedCommands.CheckForUpdateCommand; }
        }

        public ICommand ChangeKeyCommand
        {
            get
            {
                // Returning null leaves bound controls without a command for products that have no
                // license key to change.
                if (ProductType != ProductType.ReadyToDistribute)
                    return null;

                return PredefinedCommands.ChangeLicenseKeyCommand;
            }
        }

        // ------------------------------------------------------- constructor ------------------------------------------------------

        public AboutControlViewModel()
        {
            m_LanguageParameter = new KeyValuePair<string, string>("language", Resources.TwoLetterIsoCode);
            m_ArticleNumberParameter = new KeyValuePair<string, string>("article_no", JamUtilsCore.CoreObject.ArticleNumber.ToString(CultureInfo.CurrentCulture));
            m_VersionNumberParameter = new KeyValuePair<string, string>("version_no", JamUtilsCore.CoreObject.Version.ToString());
            m_ArticleGroupIdParameter = new KeyValuePair<string, string>("article_group_id", JamUtilsCore.CoreObject.ArticleGroupId.ToString(CultureInfo.CurrentCulture));
            // The client ID and mail body are filled only for ReadyToDistribute; other types get
            // empty values, which BuildCompleteUrl never adds anyway.
            m_ClientIdParameter = ProductType == ProductType.ReadyToDistribute ? new KeyValuePair<string, string>("client_id", Armadillo.Instance.EmbeddedUserIDAsString()) : new KeyValuePair<string, string>("client_id", string.Empty);
            m_MailToBodyParameter = ProductType == ProductType.ReadyToDistribute
                                        ? new KeyValuePair<string, string>("body", string.Format(CultureInfo.CurrentCulture, Resources.AboutControlViewModel_MailBody_My_client_ID_is,
                                                                                                 Armadillo.Instance.EmbeddedUserIDAsString()))
                                        : new KeyValuePair<string, string>("body", string.Empty);
            // Uses the static ProductName and Version properties, so the subject reflects the
            // formatted version text at construction time.
            m_MailToSubjectParameter = new KeyValuePair<string, string>("subject", string.Format(CultureInfo.CurrentCulture, Resources.AboutControlViewModel_MailSubject_Help_request_for_product_version, ProductName, Version));

            // Raises a change notification for InstallationKey whenever the key changes, so a
            // bound view rereads the new key; this hooks up only when a key can exist.
            if (ProductType == ProductType.ReadyToDistribute)
                Armadillo.Instance.KeyChanged += (_, __) => OnPropertyChanged(() => InstallationKey);
        }

        // --------------------------------------------------------- methods --------------------------------------------------------

        private void OpenLink(AboutLinkTypes pAboutLinkType)
        {
            // The URL is built before any window handling so the same text can be launched or
            // copied to the clipboard on failure.
            string vLinkAsText = BuildCompleteUrl(pAboutLinkType);

            //helper code for bug #18427
            if (pAboutLinkType == AboutLinkTypes.Mail)
            {
                // This applies only when the host process is named OUTLOOK and the active window
                // is the application's main window.
                if (Process.GetCurrentProcess().ProcessName == "OUTLOOK")
                {
                    Window vWindow = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
                    if (vWindow != null)
                    {
                        if (vWindow.Equals(Application.Current.MainWindow))
                            //Outlook will not be able to create a new window, if there is an existing window
                            //and not the currently displayed one. (happens if outlook is already running and one
                            //opens the about window)
                            vWindow.Close();
                    }
                }
            }


            try
            {
                // Launches the link through the shell; a Win32Exception here means no handler
                // could open it.
                Files.Exec("open", vLinkAsText, true);
            }
            catch (Win32Exception)
            {
                // The message depends on the link kind: mail links report a mail-client problem
                // and all others a browser problem; in both cases the link is then placed on the
                // clipboard so the user can paste it manually.
                switch (pAboutLinkType)
                {
                    case AboutLinkTypes.Mail:
                        MessageBox.Show(Jam.Properties.Resources.AboutDialog_OpenMailClientError, string.Empty);
                        break;
                    default:
                        MessageBox.Show(Jam.Properties.Resources.AboutDialog_OpenBrowserError, string.Empty);
                        break;
                }

                Clipboard.SetText(vLinkAsText);
            }
        }

        private void CopyLink(AboutLinkTypes pAboutLinkType)
        {
            string vLinkAsText = BuildCompleteUrl(pAboutLinkType);
            Clipboard.SetText(vLinkAsText);
        }

        private string BuildCompleteUrl(AboutLinkTypes pAboutLinkType)
        {
            // Each case sets vUrl and fills vLinkParameters with only the pairs its page needs;
            // Home and ProductPage carry no parameters.
            Uri vUrl = null;
            Dictionary<string, string> vLinkParameters = new Dictionary<string, string>();

            switch (pAboutLinkType)
            {
                case AboutLinkTypes.Home:
                    vUrl = new Uri(HomeLinkText);
                    break;
                case AboutLinkTypes.ProductPage:
                    vUrl = new Uri(ProductPageLinkText);
                    break;
                case AboutLinkTypes.Ordering:
                    vLinkParameters.Add(m_LanguageParameter.Key, m_LanguageParameter.Value);
                    vLinkParameters.Add(m_ArticleGroupIdParameter.Key, m_ArticleGroupIdParameter.Value);
                    // Swaps every ".com" in the customer-area address for ".de" and then appends
                    // prices.php with language and article_group_id.
                    vUrl = new Uri(CustomerAreaLinkText.Replace(".com", ".de")).AppendSubPath(cPricesPhpPage).AddParameters(vLinkParameters);
                    break;
                case AboutLinkTypes.CustomerArea:
                    vLinkParameters.Add(m_LanguageParameter.Key, m_LanguageParameter.Value);
                    vUrl = new Uri(CustomerAreaLinkText).AppendSubPath(cIndexPhpPage).AddParameters(vLinkParameters);
                    break;
                case AboutLinkTypes.Support:
                    vLinkParameters.Add(m_LanguageParameter.Key, m_LanguageParameter.Value);
                    vLinkParameters.Add(m_ArticleNumberParameter.Key, m_ArticleNumberParameter.Value);
                    vLinkParameters.Add(m_VersionNumberParameter.Key, m_VersionNumberParameter.Value);

                    // For ReadyToDistribute the Support link ends up with four parameters:
                    // language, article_no, version_no and client_id; other types get the first
                    // three.
                    if (ProductType == ProductType.ReadyToDistribute)
                        vLinkParameters.Add(m_ClientIdParameter.Key, m_ClientIdParameter.Value);

                    vUrl = new Uri(CustomerAreaLinkText).AppendSubPath(cContactPhpPage).AddParameters(vLinkParameters);
                    break;
                case AboutLinkTypes.Mail:
                    vLinkParameters.Add(m_MailToSubjectParameter.Key, m_MailToSubjectParameter.Value);

                    // The body holds the formatted client-ID sentence, so it is added only where
                    // an embedded user ID exists.
                    if (ProductType == ProductType.ReadyToDistribute)
                        vLinkParameters.Add(m_MailToBodyParameter.Key, m_MailToBodyParameter.Value);

                    vUrl = new Uri(cMailToPrefix + ContactMailText).AddParameters(vLinkParameters);
                    // https://support.microsoft.com/en-us/kb/262159 (Outlook mailto Only Accepts Parameters with +, Not spaces)
                    vUrl = new Uri(vUrl.ToString().Replace("+", " "));
                    break;
                default:
                    // Any AboutLinkTypes value without a case is rejected rather than producing an
                    // empty link.
                    throw new ArgumentOutOfRangeException("pAboutLinkType", pAboutLinkType, null);
            }

            // Guards against a null result so callers receive an empty string rather than an
            // exception from ToString.
            if (vUrl.IsNull())
                return string.Empty;

            return vUrl.ToString();
        }

        private static System.Drawing.Image GetAssemblyIcon()
        {
            // GetEntryAssembly can return null when there is no managed entry point, in which case
            // no icon is produced.
            var vAssembly = System.Reflection.Assembly.GetEntryAssembly();
            if (vAssembly != null)
            {
                // The extracted icon is converted to a bitmap and then disposed by the using
                // block, so the caller owns only the returned image.
                var vIcon = System.Drawing.Icon.ExtractAssociatedIcon(vAssembly.Location);
                if (vIcon != null)
                    using (vIcon)
                        return vIcon.ToBitmap();
            }

            return null;
        }
    }
}
