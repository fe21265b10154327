// STAND-IN for LumiSoft.Net's MIME types (LumiSoft.Net.MIME), which no package registry serves:
// only the types and members that the project calls. An entity keeps its body; MimeKit builds and
// writes the MIME structure (see Mail.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MimeKit;
using MimeKit.Utils;

namespace LumiSoft.Net.MIME
{
    /// <summary>How encoded words in header fields are encoded.</summary>
    public enum MIME_EncodedWordEncoding
    {
        Q,
        B
    }

    /// <summary>The encoding of non-ASCII header text.</summary>
    public class MIME_Encoding_EncodedWord
    {
        public MIME_Encoding_EncodedWord(MIME_EncodedWordEncoding pEncoding, Encoding pCharset)
        {
            Encoding = pEncoding;
            Charset = pCharset;
        }

        public Encoding Charset { get; private set; }

        public MIME_EncodedWordEncoding Encoding { get; private set; }
    }

    public static class MIME_Utils
    {
        /// <summary>A new unique message id, in angle brackets.</summary>
        public static string CreateMessageID()
        {
            return "<" + MimeUtils.GenerateMessageId() + ">";
        }
    }

    /// <summary>A MIME entity: its body, and for an attachment its file name.</summary>
    public class MIME_Entity : IDisposable
    {
        public MIME_b Body { get; set; }

        /// <summary>The file name of an attachment; null for an inline entity.</summary>
        internal string AttachmentName { get; set; }

        public static MIME_Entity CreateEntity_Attachment(string pAttachmentName, Stream pStream)
        {
            using (var lData = new MemoryStream())
            {
                pStream.CopyTo(lData);
                return new MIME_Entity
                {
                    AttachmentName = pAttachmentName,
                    Body = new MIME_b_SinglepartBase(MimeTypes.GetMimeType(pAttachmentName), lData.ToArray())
                };
            }
        }

        public virtual void Dispose()
        {
        }

        /// <summary>The entity and the entities of its multipart bodies that are attachments.</summary>
        internal IEnumerable<MIME_Entity> AllAttachments()
        {
            if (AttachmentName != null)
                yield return this;
            var lMultipart = Body as MIME_b_Multipart;
            if (lMultipart == null)
                yield break;
            foreach (var lPart in lMultipart.BodyParts)
                foreach (var lAttachment in lPart.AllAttachments())
                    yield return lAttachment;
        }

        internal MimeEntity ToMimeKit()
        {
            var lMultipart = Body as MIME_b_Multipart;
            if (lMultipart != null)
            {
                var lResult = new Multipart(lMultipart.SubType);
                foreach (var lPart in lMultipart.BodyParts)
                    lResult.Add(lPart.ToMimeKit());
                return lResult;
            }
            var lText = Body as MIME_b_Text;
            if (lText != null)
            {
                var lTextPart = new TextPart(lText.MediaType.Substring("text/".Length));
                lTextPart.SetText(lText.Charset, lText.Text);
                return lTextPart;
            }
            var lSingle = (MIME_b_SinglepartBase)Body;
            var lMedia = lSingle.MediaType.Split('/');
            return new MimePart(lMedia[0], lMedia[1])
            {
                Content = new MimeContent(lSingle.GetDataStream()),
                ContentDisposition = new ContentDisposition(AttachmentName != null ? ContentDisposition.Attachment : ContentDisposition.Inline),
                ContentTransferEncoding = ContentEncoding.Base64,
                FileName = AttachmentName
            };
        }
    }

    /// <summary>A whole message.</summary>
    public class MIME_Message : MIME_Entity
    {
    }

    /// <summary>The body of an entity.</summary>
    public abstract class MIME_b
    {
        protected MIME_b(string pMediaType)
        {
            MediaType = pMediaType;
        }

        /// <summary>The media type, as "type/subtype".</summary>
        public string MediaType { get; private set; }
    }

    /// <summary>A body of one part: its decoded data.</summary>
    public class MIME_b_SinglepartBase : MIME_b
    {
        private byte[] m_Data;

        public MIME_b_SinglepartBase(string pMediaType, byte[] pData)
            : base(pMediaType)
        {
            m_Data = pData;
        }

        /// <summary>The decoded data of the body.</summary>
        public Stream GetDataStream()
        {
            return new MemoryStream(m_Data, false);
        }

        protected void SetData(byte[] pData)
        {
            m_Data = pData;
        }
    }

    /// <summary>A text body.</summary>
    public class MIME_b_Text : MIME_b_SinglepartBase
    {
        public MIME_b_Text(string pMediaType)
            : base(pMediaType, new byte[0])
        {
            Charset = System.Text.Encoding.UTF8;
            Text = string.Empty;
        }

        public Encoding Charset { get; private set; }

        public string Text { get; private set; }

        public void SetText(Encoding pCharset, string pText)
        {
            Charset = pCharset;
            Text = pText;
            SetData(pCharset.GetBytes(pText));
        }
    }

    /// <summary>A multipart body (multipart/subtype) and its parts.</summary>
    public class MIME_b_Multipart : MIME_b
    {
        private readonly List<MIME_Entity> m_BodyParts = new List<MIME_Entity>();

        public MIME_b_Multipart(string pSubType)
            : base("multipart/" + pSubType)
        {
            SubType = pSubType;
        }

        public List<MIME_Entity> BodyParts
        {
            get { return m_BodyParts; }
        }

        public string SubType { get; private set; }
    }
}
