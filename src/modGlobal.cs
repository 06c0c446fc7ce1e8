/*
 * Holds static Windows Forms helpers. They switch the current cursor between wait and default and
 * show message boxes titled with DialogTitle. The boxes show a warning, an information notice or a
 * Yes/No/Cancel question. The last helper opens a link through Process.Start.
 */
using System;
using System.Windows.Forms;

namespace VALSANO.FuzzyDupesNet
{
    internal sealed class modGlobal
    {
        public static string DialogTitle = "FuzzyDupes.Net Component 6.4";

        public static void CursorWait()
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
        }

        public static void CursorDefault()
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        public static void ErrMsgBox(string S)
        {
            System.Windows.Forms.MessageBox.Show(S,
                DialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static void InfoMsgBox(string S)
        {
            System.Windows.Forms.MessageBox.Show(S,
                DialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static DialogResult QuestionMsgBox(string S)
        {
            // Returns the button the user picked: Yes, No or Cancel.
            return System.Windows.Forms.MessageBox.Show(S,
                 DialogTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
        }

        public static void OpenURL(string strURL)
        {
            // An empty string is ignored, and nothing is started.
            if (strURL != "")
            {
                try
                {
                    System.Diagnostics.Process.Start(strURL);
                }
                catch (Exception E)
                {
                    // Any exception from starting the process is shown to the user in a warning
                    // box and is not rethrown.
                    ErrMsgBox(E.Message);
                }
            }
        }
    }
}
