/*
 * Sizes a window to the software control, docks the control to fill it, binds it and runs the
 * message loop.
 */
using System;
using System.Windows.Forms;

namespace LabShed
{
	public class Program
	{
		[STAThread]
		static void Main()
		{
			Form form = new Form();
			ctlSoftwares softwares = new ctlSoftwares();
			form.Text = "LabShed";
			form.ClientSize = softwares.Size;
			softwares.Dock = DockStyle.Fill;
			form.Controls.Add(softwares);
			softwares.Bind();
			Application.Run(form);
		}
	}
}
