/*
 * Starts the editor on an STA thread and passes the first command-line argument to Form1 as a
 * startup file when it names an existing file; Form1 opens it once shown.
 */
using System;
using System.Windows.Forms;

namespace XenonPad
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            var form = new Form1();
            string[] args = System.Environment.GetCommandLineArgs();
            // GetCommandLineArgs puts the program path at index 0, so args[1] is the first user
            // argument.
            if (args.Length > 1)
            {
                string filePath = args[1];
                if (System.IO.File.Exists(filePath))
                {
                    form.CurrentFileForStartup = filePath;
                }
            }
            Application.Run(form);
        }
    }
}
