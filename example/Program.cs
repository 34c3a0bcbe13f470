using System;
using System.Windows.Forms;

namespace LANNOTRA
{
	// Shows LEDCtrl in a window for the stand-in module at address 1.
	// Arguments: module ID (7033D), firmware (B2.01), protocol (0 ASCII, 1 Modbus RTU).
	public class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			ModuleStub stub = new ModuleStub(args.Length > 0 ? args[0] : "7033D", 1);
			CIO io = new CIO(stub);
			io.module.ID = stub.ID;
			io.module.Firmware = args.Length > 1 ? args[1] : "B2.01";
			io.module.Address = stub.Address;
			io.useProtocol = args.Length > 2 ? int.Parse(args[2]) : 0;

			Form form = new Form();
			form.Text = "LEDCtrl " + stub.ID;
			form.AutoSize = true;
			form.Controls.Add(new LEDCtrl(io, false));
			Application.Run(form);
		}
	}
}
