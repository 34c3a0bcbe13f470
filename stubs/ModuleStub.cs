// Stand-in for the hardware module: no module is on these machines, so this Stream acts as one
// analog input module with an LED on the serial bus. It keeps its LED mode, data format and
// displayed text, answers the ASCII commands and Modbus RTU frames sent to its address, stays
// silent for another address, and prints each command and reply to the console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace LANNOTRA
{
	public class ModuleStub : Stream
	{
		public string ID;
		public byte Address;
		public int Mode;
		public int Format = 0;
		public string Display = "";
		private Queue<byte> replies = new Queue<byte>();

		public ModuleStub(string id, byte address)
		{
			ID = id;
			Address = address;
			Mode = Is7033 ? 0 : 1;
		}

		private bool Is7033
		{
			get {return ID.StartsWith("7033");}
		}

		// Each write is one command; its reply waits to be read.
		public override void Write(byte[] buffer, int offset, int count)
		{
			byte[] frame = new byte[count];
			Array.Copy(buffer, offset, frame, 0, count);
			string text = Encoding.ASCII.GetString(frame);
			if(text.StartsWith("$") && text.EndsWith("\r"))
			{
				string reply = AnswerASCII(text.TrimEnd('\r'));
				Console.WriteLine("module " + ID + ": " + text.TrimEnd('\r') + " -> " + (reply ?? "(no reply)"));
				if(reply != null)
					Queue(Encoding.ASCII.GetBytes(reply + "\r"));
			}
			else
			{
				byte[] reply = AnswerRTU(frame);
				Console.WriteLine("module " + ID + ": " + BitConverter.ToString(frame) + " -> " + (reply == null ? "(no reply)" : BitConverter.ToString(reply)));
				if(reply != null)
					Queue(reply);
			}
		}

		private string AnswerASCII(string command)
		{
			string address = Address.ToString("X2");
			if(command.Length < 4 || command.Substring(1, 2) != address) return null;
			string data = command.Substring(4);
			bool accepted = false;
			int value;

			if(command[3] == '8' && data == "")
				return "!" + address + Mode;
			if(command[3] == '8' && data.Length == 1 && int.TryParse(data, out value) && (Is7033 ? value <= 4 : value == 1 || value == 2))
			{
				Mode = value;
				accepted = true;
			}
			// Data is shown only under host control, as a sign, five digits and a point.
			if(command[3] == '9' && Mode == (Is7033 ? 3 : 2) && Regex.IsMatch(data, @"^[+-](?=.{6}$)\d*\.\d*$"))
			{
				Display = data;
				accepted = true;
			}
			return (accepted ? "!" : "?") + address;
		}

		private byte[] AnswerRTU(byte[] frame)
		{
			if(frame.Length != 8 || frame[0] != Address || CIO.CRC16(frame, 8) != 0) return null;
			int register = (frame[2] << 8) + frame[3];
			int mode = frame[5];
			int format = frame[4];
			byte[] reply;

			if(register == AIProtocol.LEDConfigRegister && frame[1] == 0x03 && mode == 1 && format == 0)
			{
				reply = new byte[] {Address, 0x03, 2, (byte)Format, (byte)Mode, 0, 0};
			}
			else if(register == AIProtocol.LEDConfigRegister && frame[1] == 0x06 && (mode <= 2 || mode == 4) && format <= 3)
			{
				Mode = mode;
				Format = format;
				reply = new byte[8];
				Array.Copy(frame, reply, 6);
			}
			else
			{
				// Exception: 2 for another register or function, 3 for a value it refuses.
				reply = new byte[] {Address, (byte)(frame[1] | 0x80), (byte)(register == AIProtocol.LEDConfigRegister ? 3 : 2), 0, 0};
			}
			ushort crc = CIO.CRC16(reply, reply.Length - 2);
			reply[reply.Length - 2] = (byte)crc;
			reply[reply.Length - 1] = (byte)(crc >> 8);
			return reply;
		}

		private void Queue(byte[] reply)
		{
			foreach(byte b in reply)
				replies.Enqueue(b);
		}

		// Nothing waiting to be read ends the stream, as a timeout would on a serial port.
		public override int Read(byte[] buffer, int offset, int count)
		{
			int read = 0;
			while(read < count && replies.Count > 0)
				buffer[offset + read++] = replies.Dequeue();
			return read;
		}

		public override bool CanRead { get {return true;} }
		public override bool CanSeek { get {return false;} }
		public override bool CanWrite { get {return true;} }
		public override long Length { get {throw new NotSupportedException();} }
		public override long Position { get {throw new NotSupportedException();} set {throw new NotSupportedException();} }
		public override void Flush() {}
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
	}
}
