/*
 * Passes text calls through instance methods to the static Windows Forms Clipboard class, which
 * must be used from a single-threaded apartment thread.
 */
using System.Windows.Forms;

namespace SchLibGenerationTool.Common
{
    /// <summary>
    ///     Text on the system clipboard.
    /// </summary>
    public class ClipboardProvider
    {
        public bool ContainsText()
        {
            return Clipboard.ContainsText();
        }

        public string GetText()
        {
            return Clipboard.GetText();
        }

        public void SetText(string text)
        {
            Clipboard.SetText(text);
        }
    }
}
