// Stands in for the Outlook interop assembly (Microsoft.Office.Interop.Outlook), which is not
// served: the members DrataVo's e-mail step calls. The mail it builds is kept in memory and not shown.
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType
    {
        olMailItem = 0
    }

    public enum OlAttachmentType
    {
        olByValue = 1
    }

    public class Application
    {
        public object CreateItem(OlItemType ItemType)
        {
            return new MailItem();
        }
    }

    public class MailItem
    {
        public MailItem()
        {
            Attachments = new Attachments();
            GetInspector = new Inspector();
        }

        public string HTMLBody { get; set; }
        public string Subject { get; set; }
        public Attachments Attachments { get; private set; }
        public Inspector GetInspector { get; private set; }

        public void Display(object Modal)
        {
        }
    }

    public class Attachments
    {
        private readonly List<object> items = new List<object>();

        public object Add(object Source, object Type, object Position, object DisplayName)
        {
            items.Add(Source);
            return Source;
        }
    }

    public class Inspector
    {
        public void Activate()
        {
        }
    }
}
