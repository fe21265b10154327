using System.Text;
using LumiSoft.Net.Mail;
using LumiSoft.Net.MIME;

namespace Jam.Net.Mail
{
    /// <summary>
    /// Builds the mails the product sends.
    /// </summary>
    public static class JamSMTPClient
    {
        #region Methods

        /// <summary>
        /// Makes the message's body a multipart/mixed body whose first part holds the text as
        /// plain text and as HTML (multipart/alternative), so attachments can follow it.
        /// </summary>
        public static void AddMailContent(Mail_Message pMessage, string pPlainText, string pHtmlText)
        {
            var lAlternative = new MIME_b_Multipart("alternative");
            lAlternative.BodyParts.Add(new MIME_Entity { Body = TextBody("text/plain", pPlainText) });
            lAlternative.BodyParts.Add(new MIME_Entity { Body = TextBody("text/html", pHtmlText) });
            var lMixed = new MIME_b_Multipart("mixed");
            lMixed.BodyParts.Add(new MIME_Entity { Body = lAlternative });
            pMessage.Body = lMixed;
        }

        private static MIME_b_Text TextBody(string pMediaType, string pText)
        {
            var lBody = new MIME_b_Text(pMediaType);
            lBody.SetText(Encoding.UTF8, pText);
            return lBody;
        }

        #endregion
    }
}
