// Stand-in for the mail server the game sends its play history through (a message with a subject,
// a body and attached files): never reachable here, so each sending fails.
using System.Collections.Generic;

namespace OnlineServices
{
    public class MailAttachment
    {
        public string fileName;
        public byte[] content;
    }

    public class MailMessage
    {
        public string to;
        public string subject;
        public string body;
        public bool isBodyHtml;
        public List<MailAttachment> attachments = new List<MailAttachment>();
    }

    public static class MailService
    {
        public static ServiceRequest Send(MailMessage message)
        {
            return ServiceRequest.Unreachable(nameof(MailService));
        }
    }
}
