using System.Collections;
using System.IO;
using OnlineServices;
using UnityEngine;

/// <summary>
/// Mails files of the game (the play history CSV) to the developers through the mail service.
/// When the service cannot be reached the mail is dropped with a warning.
/// </summary>
public class MailHelper : MonoSingleton<MailHelper>
{
    /// <summary>
    /// The address the mails go to.
    /// </summary>
    public string recipient = "";

    /// <summary>
    /// Sends one mail with the given subject and the files at attachmentPaths attached; a file
    /// that cannot be read is left out.
    /// </summary>
    public IEnumerator SendMailCO(string subject, bool isBodyHtml, string[] attachmentPaths)
    {
        MailMessage message = new MailMessage
        {
            to = recipient,
            subject = subject,
            body = subject,
            isBodyHtml = isBodyHtml
        };

        if (attachmentPaths != null)
        {
            foreach (var path in attachmentPaths)
            {
                try
                {
                    message.attachments.Add(new MailAttachment
                    {
                        fileName = Path.GetFileName(path),
                        content = File.ReadAllBytes(path)
                    });
                }
                catch (IOException e)
                {
                    Debug.LogWarning($"Mail: cannot attach {path}: {e.Message}");
                }
            }
        }

        ServiceRequest request = MailService.Send(message);
        while (!request.isDone)
        {
            yield return null;
        }

        if (request.isError)
        {
            Debug.LogWarning($"Mail not sent: {request.error}");
        }
        else
        {
            Debug.Log($"Mail sent: {subject}");
        }
    }
}
