/*
 * Adds a single static trace source to FormCon for diagnostic output.
 */
using System.Diagnostics;
using System.Windows.Forms;
using Garrovel.Xmltv.KissCon.Code;

namespace Garrovel.Xmltv.KissCon.GUI
{
    public partial class FormCon : Form
    {
        /// <summary>
        /// Created once and shared by all FormCon instances.
        /// </summary>
        private static TraceSource Log { get; } = new TraceSource("KissCon");
    }
}
