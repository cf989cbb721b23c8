using System;
using System.Windows.Forms;

namespace Garvidex
{
    static class Program
    {
        /// <summary>
        /// The file dialogs need a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new BaseForm());
        }
    }
}
