// Stand-in for Xamarin.Essentials' Email (the served package only throws off the phone): a
// composed mail is recorded in Email.Composed and nothing is sent.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Email
    {
        /// <summary>
        /// The messages handed to the mail app, oldest first.
        /// </summary>
        public static List<EmailMessage> Composed { get; } = new List<EmailMessage>();

        public static Task ComposeAsync(EmailMessage message)
        {
            if (message.Attachments.Count > 0)
                ExperimentalFeatures.VerifyEnabled(ExperimentalFeatures.EmailAttachments);

            Composed.Add(message);
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Only Attachments exists in this stub. The real EmailMessage also carries subject, body and
    /// recipients.
    /// </summary>
    public class EmailMessage
    {
        public List<EmailAttachment> Attachments { get; set; } = new List<EmailAttachment>();
    }

    public class EmailAttachment
    {
        public EmailAttachment(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public static class ExperimentalFeatures
    {
        public const string EmailAttachments = "EmailAttachments";

        private static readonly HashSet<string> Enabled = new HashSet<string>();

        public static void Enable(params string[] featureNames)
        {
            foreach (var name in featureNames)
                Enabled.Add(name);
        }

        internal static void VerifyEnabled(string featureName)
        {
            if (!Enabled.Contains(featureName))
                throw new FeatureNotEnabledException(featureName + " is experimental and must be enabled with ExperimentalFeatures.Enable first.");
        }
    }

    public class FeatureNotEnabledException : System.InvalidOperationException
    {
        public FeatureNotEnabledException(string message) : base(message)
        {
        }
    }
}
