namespace LANNOTRA
{
	/// <summary>
	/// What is known of the module behind a CIO: its ID, firmware, auto-config flag and bus address.
	/// </summary>
	public class ModuleInfo
	{
		public string ID = "";
		public string Firmware = "";
		public bool autoConfig = false;
		public byte Address = 0;
	}
}
