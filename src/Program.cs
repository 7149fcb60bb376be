/*
 * Enables visual styles, then runs the message loop until the Welvivex2023Install form closes.
 */
using System;
using System.Windows.Forms;

namespace LanleFen
{
    static class Program
    {
        /// <summary>
        /// Windows Forms needs its UI thread in a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Welvivex2023Install());
        }
    }
}
