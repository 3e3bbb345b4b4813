using System;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// A message queued on a calendar day. The id tells the UI which alert to show; Metadata
    /// carries extra data such as the champion's team id.
    /// </summary>
    [Serializable]
    public class LegacyNotification
    {
        public string Message { get; set; }
        public int Id { get; set; }
        public LegacyNotification(int id, string content, NotifType type)
        {
            Id = id;
            Message = content;
        }
        public object Metadata { get; set; }
    }
}
