using System;
using System.IO;
using System.Text;

namespace LANNOTRA
{
	/// <summary>
	/// The connection to one module over the stream it is given (an open SerialPort's BaseStream
	/// in real use). Returns 0 when a reply came, 1 when none came (the stream ended or timed
	/// out), 2 for a Modbus reply with a wrong CRC and 3 for a Modbus exception.
	/// </summary>
	public class CIO
	{
		public ModuleInfo module = new ModuleInfo();
		public int useProtocol = 0;
		public bool isOffline = false;
		private Stream port;

		public CIO(Stream stream)
		{
			port = stream;
		}

		// Sends an ASCII command with CR appended and reads the reply up to CR.
		public short Send(ref CmdDebug cd, string command)
		{
			cd.Command = command;
			cd.Response = "";
			byte[] frame = Encoding.ASCII.GetBytes(command + "\r");
			port.Write(frame, 0, frame.Length);

			StringBuilder reply = new StringBuilder();
			int b;
			while((b = ReadByte()) != '\r')
			{
				if(b < 0) return 1;
				reply.Append((char)b);
			}
			cd.Response = reply.ToString();
			return 0;
		}

		// Sends a Modbus RTU frame (address, function, data, CRC) and reads the whole reply.
		public short SendRTU(ref CmdDebug cd, byte function, byte[] data, out byte[] reply)
		{
			byte[] frame = new byte[data.Length + 4];
			frame[0] = module.Address;
			frame[1] = function;
			data.CopyTo(frame, 2);
			ushort crc = CRC16(frame, frame.Length - 2);
			frame[frame.Length - 2] = (byte)crc;
			frame[frame.Length - 1] = (byte)(crc >> 8);
			cd.Command = BitConverter.ToString(frame);
			cd.Response = "";
			port.Write(frame, 0, frame.Length);

			// An exception carries one code byte, a read names its byte count, a write echoes four.
			reply = new byte[3];
			if(!ReadAll(reply, 0)) return 1;
			int rest = (reply[1] & 0x80) != 0 ? 2 : reply[1] == 3 ? reply[2] + 2 : 5;
			Array.Resize(ref reply, 3 + rest);
			if(!ReadAll(reply, 3)) return 1;
			cd.Response = BitConverter.ToString(reply);

			// The CRC taken over a whole frame, its own CRC included, is 0.
			if(CRC16(reply, reply.Length) != 0) return 2;
			if((reply[1] & 0x80) != 0) return 3;
			return 0;
		}

		// CRC-16 of Modbus: polynomial 0xA001 reflected, starting at 0xFFFF.
		public static ushort CRC16(byte[] frame, int count)
		{
			ushort crc = 0xFFFF;
			for(int i = 0; i < count; i++)
			{
				crc ^= frame[i];
				for(int bit = 0; bit < 8; bit++)
					crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
			}
			return crc;
		}

		private bool ReadAll(byte[] buffer, int offset)
		{
			for(int i = offset; i < buffer.Length; i++)
			{
				int b = ReadByte();
				if(b < 0) return false;
				buffer[i] = (byte)b;
			}
			return true;
		}

		private int ReadByte()
		{
			try
			{
				return port.ReadByte();
			}
			catch(TimeoutException)
			{
				return -1;
			}
		}
	}
}
