/*
 * Starts the program with FrmMsgCenter as its main window.
 */
using System;
using System.Windows.Forms;

namespace MessageCenter
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new FrmMsgCenter());
        }
    }
}
