// Stand-in for SQL Server, which no registry serves: a small TDS listener on a loopback port
// named on its command line. It answers the pre-login (no encryption), accepts any login,
// answers each SQL batch as done and prints the batch's text, so a person sees what the program
// sent. It runs no SQL.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServer
{
	public class Program
	{
		static void Main(string[] args)
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
			listener.Start();
			Console.WriteLine("Listening on 127.0.0.1," + args[0]);
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				new Thread(() => Serve(client.GetStream())).Start();
			}
		}

		static void Serve(NetworkStream stream)
		{
			try
			{
				while (true)
				{
					byte type;
					byte[] message = ReadMessage(stream, out type);
					if (type == 0x12)
						Send(stream, PreLoginResponse());
					else if (type == 0x10)
						Send(stream, LoginAck(), Done());
					else
					{
						if (type == 0x01)
						{
							int headers = BitConverter.ToInt32(message, 0);
							Console.WriteLine(Encoding.Unicode.GetString(message, headers, message.Length - headers));
							Console.WriteLine("GO");
						}
						Send(stream, Done());
					}
				}
			}
			catch (IOException)
			{
			}
			finally
			{
				stream.Close();
			}
		}

		/// <summary>
		/// Joins the packets of one message; each starts with an 8-byte header whose length is
		/// big-endian, and the last has bit 0 of its status set.
		/// </summary>
		static byte[] ReadMessage(Stream stream, out byte type)
		{
			MemoryStream message = new MemoryStream();
			byte[] header = new byte[8];
			do
			{
				ReadFully(stream, header);
				byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
				ReadFully(stream, body);
				message.Write(body, 0, body.Length);
			}
			while ((header[1] & 1) == 0);
			type = header[0];
			return message.ToArray();
		}

		static void ReadFully(Stream stream, byte[] buffer)
		{
			for (int read = 0, count; read < buffer.Length; read += count)
			{
				count = stream.Read(buffer, read, buffer.Length - read);
				if (count == 0)
					throw new IOException("The client closed the connection.");
			}
		}

		/// <summary>
		/// Sends the parts as one tabular-result message of a single packet.
		/// </summary>
		static void Send(Stream stream, params byte[][] parts)
		{
			MemoryStream packet = new MemoryStream();
			packet.Write(new byte[8], 0, 8);
			foreach (byte[] part in parts)
				packet.Write(part, 0, part.Length);
			byte[] bytes = packet.ToArray();
			bytes[0] = 0x04;
			bytes[1] = 0x01;
			bytes[2] = (byte)(bytes.Length >> 8);
			bytes[3] = (byte)bytes.Length;
			bytes[6] = 1;
			stream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// VERSION, ENCRYPTION (not supported) and INSTOPT, each as token, offset and length,
		/// then their data.
		/// </summary>
		static byte[] PreLoginResponse()
		{
			return new byte[]
			{
				0x00, 0, 16, 0, 6,
				0x01, 0, 22, 0, 1,
				0x02, 0, 23, 0, 1,
				0xFF,
				15, 0, 0x07, 0xD0, 0, 0,
				0x02,
				0x00
			};
		}

		static byte[] LoginAck()
		{
			byte[] name = Encoding.Unicode.GetBytes("SqlServer");
			MemoryStream token = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(token);
			writer.Write((byte)0xAD);
			writer.Write((ushort)(1 + 4 + 1 + name.Length + 4));
			writer.Write((byte)1);
			writer.Write(new byte[] { 0x74, 0, 0, 0x04 });
			writer.Write((byte)(name.Length / 2));
			writer.Write(name);
			writer.Write(new byte[] { 15, 0, 0x07, 0xD0 });
			return token.ToArray();
		}

		static byte[] Done()
		{
			byte[] token = new byte[13];
			token[0] = 0xFD;
			return token;
		}
	}
}
