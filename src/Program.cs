using System;
using System.Linq;
using System.Windows.Forms;

namespace Garrovel.Xmltv.KissCon
{
    internal static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung. The switches /batch, /hidden and /upgrade are
        /// read in any letter case.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            bool HasSwitch(string name) => args.Any(arg => string.Equals(arg, name, StringComparison.OrdinalIgnoreCase));
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new GUI.FormCon(HasSwitch("/batch"), HasSwitch("/hidden"), HasSwitch("/upgrade")));
        }
    }
}
