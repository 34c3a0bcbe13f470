using System;

namespace LANNOTRA
{
	public class Utility
	{
		/// <summary>
		/// The firmware text's hex digits as one number: "B2.01" gives 0xB201.
		/// </summary>
		public static int ToFirmware(string firmware)
		{
			string hex = "";
			foreach(char c in firmware)
			{
				if(Uri.IsHexDigit(c))
					hex += c;
			}
			return hex == "" ? 0 : Convert.ToInt32(hex, 16);
		}
	}
}
