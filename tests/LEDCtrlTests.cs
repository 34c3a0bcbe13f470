/*
 * Runs LEDCtrl panels against a ModuleStub stream through a CIO built by Connect, then checks the
 * panel's controls and the stub's LED state. Controls are looked up by name, so these tests depend
 * on LEDCtrl's control names. Each test builds its own stub and shares no state with the others.
 */
using System.Windows.Forms;
using Xunit;

namespace LANNOTRA
{
	public class LEDCtrlTests
	{
		private static CIO Connect(ModuleStub stub, string firmware, int protocol)
		{
			CIO io = new CIO(stub);
			io.module.ID = stub.ID;
			io.module.Firmware = firmware;
			// Every connection starts at address 1; a stub at any other address stays silent,
			// which the last test relies on.
			io.module.Address = 1;
			io.useProtocol = protocol;
			return io;
		}

		private static T Find<T>(LEDCtrl panel, string name) where T : Control
		{
			return (T)panel.Controls[name];
		}

		[Fact]
		public void OpensShowingTheModulesMode()
		{
			ModuleStub stub = new ModuleStub("7033D", 1);
			stub.Mode = 2;
			LEDCtrl panel = new LEDCtrl(Connect(stub, "B2.01", 0), false);
			// Firmware B2.01 is expected to offer five modes and B2.00 four, with the mode index
			// matching the stub's mode.
			Assert.Equal(5, Find<ComboBox>(panel, "cboLEDMode").Items.Count);
			Assert.Equal(2, Find<ComboBox>(panel, "cboLEDMode").SelectedIndex);
			Assert.False(Find<Button>(panel, "btnLEDWrite").Enabled);
			Assert.Equal(0xB201, panel.Firmware);

			panel = new LEDCtrl(Connect(stub, "B2.00", 0), false);
			Assert.Equal(4, Find<ComboBox>(panel, "cboLEDMode").Items.Count);

			stub = new ModuleStub("7013D", 1);
			stub.Mode = 2;
			panel = new LEDCtrl(Connect(stub, "A1.00", 0), false);
			// The 7013D stub accepts only modes 1 and 2, so its mode 2 is expected at index 1.
			Assert.Equal(1, Find<ComboBox>(panel, "cboLEDMode").SelectedIndex);
			Assert.True(Find<Button>(panel, "btnLEDWrite").Enabled);
			Assert.Equal("LEDCtrl", panel.assemName);
		}

		[Fact]
		public void PickingAModeSetsTheModule()
		{
			ModuleStub stub = new ModuleStub("7013D", 1);
			LEDCtrl panel = new LEDCtrl(Connect(stub, "A1.00", 0), false);
			Find<ComboBox>(panel, "cboLEDMode").SelectedIndex = 1;
			Assert.Equal(2, stub.Mode);
			Assert.True(Find<Button>(panel, "btnLEDWrite").Enabled);
		}

		[Fact]
		public void WriteLEDDataReachesTheDisplayUnderHostControl()
		{
			ModuleStub stub = new ModuleStub("7033D", 1);
			stub.Mode = 3;
			LEDCtrl panel = new LEDCtrl(Connect(stub, "B2.01", 0), false);
			// A sign, five digits and a point make the seven characters the stub's pattern
			// requires; mode 3 is host control on a 7033.
			Find<TextBox>(panel, "txtLED").Text = "-123.45";
			Find<Button>(panel, "btnLEDWrite").PerformClick();
			Assert.Equal("-123.45", stub.Display);
		}

		[Fact]
		public void PickingADataFormatUnderModbusSetsTheModule()
		{
			ModuleStub stub = new ModuleStub("7033D", 1);
			stub.Mode = 4;
			LEDCtrl panel = new LEDCtrl(Connect(stub, "B2.01", 1), false);
			ComboBox modes = Find<ComboBox>(panel, "cboLEDMode");
			Assert.Equal(4, modes.Items.Count);
			// Under Modbus only four modes are expected, so the stub's mode 4 appears at index 3.
			Assert.Equal(3, modes.SelectedIndex);

			Find<ComboBox>(panel, "cboLedFormat").SelectedIndex = 2;
			Assert.Equal(2, stub.Format);
			Assert.Equal(4, stub.Mode);
			Assert.Equal(3, modes.SelectedIndex);

			modes.SelectedIndex = 1;
			Assert.Equal(1, stub.Mode);
			Assert.Equal(2, Find<ComboBox>(panel, "cboLedFormat").SelectedIndex);
		}

		[Fact]
		public void LocksForOnlineAutoConfigAndDisablesWithoutALaterD()
		{
			CIO io = Connect(new ModuleStub("7033D", 1), "B2.01", 0);
			io.module.autoConfig = true;
			LEDCtrl panel = new LEDCtrl(io, false);
			Assert.False(Find<ComboBox>(panel, "cboLEDMode").Enabled);
			Assert.True(panel.Enabled);
			Assert.True(new LEDCtrl(io, true).Controls["cboLEDMode"].Enabled);

			panel = new LEDCtrl(Connect(new ModuleStub("D7013", 1), "A1.00", 0), false);
			Assert.False(panel.Enabled);
		}

		[Fact]
		public void RefusedOrUnansweredCommandsReturnNonZero()
		{
			// The stub sits at address 2 while Connect uses 1, so no reply comes and mode keeps
			// its 7.
			ModuleStub stub = new ModuleStub("7033D", 2);
			CIO io = Connect(stub, "B2.01", 0);
			CmdDebug cd = new CmdDebug("GetLEDMode");
			short mode = 7;
			short format = 0;
			Assert.NotEqual(0, AIProtocol.GetLEDMode(io, ref cd, ref mode, ref format));
			Assert.Equal(7, mode);

			io.module.Address = 2;
			// Now addressed, but mode 0 is not host control, so the stub answers ?02 and the call
			// returns 3.
			Assert.NotEqual(0, AIProtocol.SetLEDData(io, ref cd, "+1.2345"));
			Assert.Equal("?02", cd.Response);

			io.useProtocol = 1;
			Assert.NotEqual(0, AIProtocol.SetLEDMode(io, ref cd, 3, 0));
			// Address 02, function 06, register 0100, value 0003, then the CRC low byte first; the
			// stub refuses mode 3 and keeps mode 0.
			Assert.Equal("02-06-01-00-00-03-C8-04", cd.Command);
			Assert.Equal(0, stub.Mode);
		}
	}
}
