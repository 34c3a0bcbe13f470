namespace LANNOTRA
{
	/// <summary>
	/// Names a command; CIO fills in the text sent and the reply.
	/// </summary>
	public class CmdDebug
	{
		public string Name;
		public string Command = "";
		public string Response = "";

		public CmdDebug(string name)
		{
			Name = name;
		}
	}
}
