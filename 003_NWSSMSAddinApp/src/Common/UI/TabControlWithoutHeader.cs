/*
 * At run time, answers one window message with 1 instead of passing it to the base tab control.
 */
using System;
using System.Windows.Forms;

namespace NWSSMSAddinApp.Common.UI
{
    public class TabControlWithoutHeader : TabControl
    {
        protected override void WndProc(ref Message m)
		{
			if (m.Msg == 0x1328 && !this.DesignMode)
				m.Result = new IntPtr(1);
			else
				base.WndProc(ref m);
		}	
    }
}
