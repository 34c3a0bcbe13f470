namespace LANNOTRA
{
	/// <summary>
	/// Builds the module's LED commands and parses the replies: the ASCII commands $AA8, $AA8V and
	/// $AA9(data) when useProtocol is 0, the LED configuration register under Modbus RTU otherwise.
	/// Each returns 0 when the module accepted the command.
	/// </summary>
	public class AIProtocol
	{
		// Holding register of the LED configuration: low byte the mode, high byte the data format.
		public const ushort LEDConfigRegister = 0x0100;

		public static short GetLEDMode(CIO io, ref CmdDebug cd, ref short mode, ref short ledFormat)
		{
			short ret = 0;
			if(io.useProtocol > 0)
			{
				byte[] reply;
				ret = io.SendRTU(ref cd, 0x03, RegisterData(1), out reply);
				if(ret != 0) return ret;
				ledFormat = reply[3];
				mode = reply[4];
				return 0;
			}

			short value;
			ret = SendASCII(io, ref cd, "8");
			if(ret != 0) return ret;
			if(!short.TryParse(cd.Response.Substring(3), out value)) return 3;
			mode = value;
			return 0;
		}

		public static short SetLEDMode(CIO io, ref CmdDebug cd, short mode, short ledFormat)
		{
			if(io.useProtocol > 0)
			{
				byte[] reply;
				return io.SendRTU(ref cd, 0x06, RegisterData((ledFormat << 8) + mode), out reply);
			}
			return SendASCII(io, ref cd, "8" + mode);
		}

		public static short SetLEDData(CIO io, ref CmdDebug cd, string data)
		{
			return SendASCII(io, ref cd, "9" + data);
		}

		// The register's address, then the count to read or the value to write.
		private static byte[] RegisterData(int value)
		{
			return new byte[] {(byte)(LEDConfigRegister >> 8), (byte)(LEDConfigRegister & 0xFF), (byte)(value >> 8), (byte)value};
		}

		// Sends $AA and the command; a reply that does not start with !AA (such as ?AA) gives 3.
		private static short SendASCII(CIO io, ref CmdDebug cd, string command)
		{
			string address = io.module.Address.ToString("X2");
			short ret = io.Send(ref cd, "$" + address + command);
			if(ret == 0 && !cd.Response.StartsWith("!" + address))
				ret = 3;
			return ret;
		}
	}
}
