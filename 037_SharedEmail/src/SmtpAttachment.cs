/*
 * Represents one attachment, either as a file path or as a private in-memory copy of a stream with
 * a file name. It converts itself to a MimeKit entity or a System.Net.Mail Attachment for sending.
 */
using MimeKit;
using System.IO;
using System.Net.Mail;
using IMimeAttachment = MimeKit.MimeEntity;
using ISystemNetAttachment = System.Net.Mail.Attachment;

namespace Shared.Email
{
    public class SmtpAttachment
    {
        public SmtpAttachment(string filePath)
        {
            this.FilePath = filePath;
        }

        /// <summary>
        /// Copies the whole source stream from position 0 into a new stream and then restores the
        /// source position. For example, a source at position 40 is copied in full and left at 40,
        /// and the copy starts at 0 so it is read from its beginning.
        /// </summary>
        public SmtpAttachment(MemoryStream memoryStream, string fileName)
        {
            this.FileName = fileName;
            var oldPos = memoryStream.Position;
            memoryStream.Position = 0;
            this.MemoryStream = new MemoryStream();
            memoryStream.CopyTo(this.MemoryStream);
            this.MemoryStream.Position = 0;
            memoryStream.Position = oldPos;
        }

        public string FileName { get; }
        public string FilePath { get; }
        public Stream MemoryStream { get; }

        /// <summary>
        /// A blank FilePath selects the stream branch; the throwaway AttachmentCollection only
        /// builds the MIME entity from the name and stream, or from the file.
        /// </summary>
        public IMimeAttachment ToMailKitAttachment()
        {
            var collection = new MimeKit.AttachmentCollection();
            if (string.IsNullOrWhiteSpace(this.FilePath))
            {
                return collection.Add(this.FileName, this.MemoryStream);
            }
            else
            {
                return collection.Add(this.FilePath);
            }

        }

        internal ISystemNetAttachment ToSystemNetAttachment()
        {
            if (string.IsNullOrWhiteSpace(this.FilePath))
            {
                return new Attachment(this.MemoryStream, this.FileName);
            }
            else
            {
                return new Attachment(this.FilePath);
            }
        }
    }
}
