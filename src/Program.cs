/*
 * Starts the Windows Forms message loop on the launcher window; Site pairs a display name with the
 * URL opened.
 */
using System;
using System.Windows.Forms;

namespace UiDornelor
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }

    class Site
    {
        public string Name;
        public string Url;
    }
}
