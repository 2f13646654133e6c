/*
 * Starts the program by running frmMainBoard's message loop on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace iSetupCom
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new frmMainBoard());
		}
	}
}
