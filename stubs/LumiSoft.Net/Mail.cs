// STAND-IN for LumiSoft.Net's mail types (LumiSoft.Net.Mail), which no package registry serves:
// only the types and members that the project calls. MimeKit writes the message.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LumiSoft.Net.MIME;
using MimeKit;

namespace LumiSoft.Net.Mail
{
    /// <summary>An address of a header field.</summary>
    public abstract class Mail_t_Address
    {
    }

    /// <summary>A mailbox: display name and address.</summary>
    public class Mail_t_Mailbox : Mail_t_Address
    {
        public Mail_t_Mailbox(string pDisplayName, string pAddress)
        {
            DisplayName = pDisplayName;
            Address = pAddress;
        }

        public string Address { get; private set; }

        public string DisplayName { get; private set; }
    }

    /// <summary>The mailboxes of a header field such as From.</summary>
    public class Mail_t_MailboxList : IEnumerable<Mail_t_Mailbox>
    {
        private readonly List<Mail_t_Mailbox> m_Items = new List<Mail_t_Mailbox>();

        public void Add(Mail_t_Mailbox pMailbox)
        {
            m_Items.Add(pMailbox);
        }

        public IEnumerator<Mail_t_Mailbox> GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>The addresses of a header field such as To.</summary>
    public class Mail_t_AddressList : IEnumerable<Mail_t_Address>
    {
        private readonly List<Mail_t_Address> m_Items = new List<Mail_t_Address>();

        public void Add(Mail_t_Address pAddress)
        {
            m_Items.Add(pAddress);
        }

        public IEnumerator<Mail_t_Address> GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>A mail message (RFC 5322) with a MIME body.</summary>
    public class Mail_Message : MIME_Message
    {
        public Mail_t_MailboxList From { get; set; }

        public Mail_t_AddressList To { get; set; }

        public DateTime Date { get; set; }

        public string MessageID { get; set; }

        public string MimeVersion { get; set; }

        public string Subject { get; set; }

        /// <summary>The entities of the message that are attachments.</summary>
        public MIME_Entity[] Attachments
        {
            get { return AllAttachments().ToArray(); }
        }

        /// <summary>Writes the message; header text that is not ASCII goes into encoded words.</summary>
        public void ToStream(Stream pStream, MIME_Encoding_EncodedWord pHeaderWordEncoder, Encoding pHeaderParmetersCharset)
        {
            var lMessage = new MimeMessage();
            lMessage.Date = Date;
            if (From != null)
                lMessage.From.AddRange(From.Select(pBox => new MailboxAddress(pHeaderWordEncoder.Charset, pBox.DisplayName, pBox.Address)));
            if (To != null)
                lMessage.To.AddRange(To.OfType<Mail_t_Mailbox>().Select(pBox => new MailboxAddress(pHeaderWordEncoder.Charset, pBox.DisplayName, pBox.Address)));
            if (MessageID != null)
                lMessage.MessageId = MessageID.Trim('<', '>');
            if (MimeVersion != null)
                lMessage.MimeVersion = Version.Parse(MimeVersion);
            lMessage.Subject = Subject;
            if (Body != null)
                lMessage.Body = ToMimeKit();
            lMessage.WriteTo(pStream);
        }
    }
}
