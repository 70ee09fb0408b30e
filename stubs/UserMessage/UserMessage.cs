// Stand-in for the outside licence-message component (UserMessage.UserMessage). It only tells the
// user what it is given, in a plain message box, and returns the button the user pressed. It checks
// and grants no licence.
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace UserMessage
{
    public class UserMessage
    {
        /// <summary>
        /// options: "Owner" (string, shown as the title when not empty), "Buttons"
        /// (MessageBoxButtons) and "Licenses" (one dictionary of fields per missing licence).
        /// </summary>
        public DialogResult ShowMessage(int messageId, Dictionary<string, object> options)
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine("No license available (message " + messageId + ").");
            object licenses;
            if (options.TryGetValue("Licenses", out licenses) && licenses is IEnumerable<Dictionary<string, object>>)
            {
                foreach (Dictionary<string, object> license in (IEnumerable<Dictionary<string, object>>)licenses)
                {
                    text.AppendLine();
                    foreach (KeyValuePair<string, object> field in license)
                        text.AppendLine(field.Key + ": " + field.Value);
                }
            }

            object owner, buttons;
            string title = options.TryGetValue("Owner", out owner) && !string.IsNullOrEmpty(owner as string) ? (string)owner : "License";
            MessageBoxButtons messageBoxButtons = options.TryGetValue("Buttons", out buttons) && buttons is MessageBoxButtons ? (MessageBoxButtons)buttons : MessageBoxButtons.OK;
            return MessageBox.Show(text.ToString(), title, messageBoxButtons, MessageBoxIcon.Warning);
        }
    }
}
