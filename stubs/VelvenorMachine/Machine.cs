// Stand-in for a Velvenor SMT machine, which is a device and can't be had here. It listens on
// 127.0.0.1, accepts one provider connection, answers SETEV and STARTEV, sends a KEEPALIVE and then
// the events of a file, and waits until the provider disconnects. Frames are a 4-byte big-endian
// length counting STX to ETX, STX 0x02, ASCII text with TAB-separated fields and CR-separated rows,
// and ETX 0x03.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace VelvenorMachine
{
    public class Machine : IDisposable
    {
        private readonly TcpListener listener;
        private readonly TextWriter log;
        private TcpClient client;
        private NetworkStream stream;

        public int SetEvResult { get; set; }
        public int StartEvResult { get; set; }

        /// <summary>Starts listening; port 0 takes a free port, which Port then tells.</summary>
        public Machine(int port, TextWriter log)
        {
            this.log = log;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 30040;
            List<string> events = args.Length > 1 ? ReadEvents(args[1]) : new List<string>();
            using (Machine machine = new Machine(port, Console.Out))
            {
                for (int i = 2; i + 1 < args.Length; i += 2)
                {
                    if (args[i] == "--setev") machine.SetEvResult = int.Parse(args[i + 1]);
                    else if (args[i] == "--startev") machine.StartEvResult = int.Parse(args[i + 1]);
                    else throw new ArgumentException("unknown option " + args[i]);
                }
                Console.WriteLine("listening on 127.0.0.1:{0}", machine.Port);
                machine.Accept();
                if (machine.Handshake())
                {
                    machine.KeepAlive(1);
                    foreach (string ev in events)
                    {
                        machine.SendEvent(ev);
                    }
                }
                machine.WaitForClose();
            }
            return 0;
        }

        /// <summary>
        /// Events are blocks separated by an empty line; a block's lines are joined with CR. Lines
        /// starting with # are comments.
        /// </summary>
        public static List<string> ReadEvents(string path)
        {
            List<string> events = new List<string>();
            List<string> block = new List<string>();
            foreach (string line in File.ReadAllLines(path))
            {
                if (line.StartsWith("#"))
                {
                    continue;
                }
                if (line.Length == 0)
                {
                    if (block.Count > 0) events.Add(string.Join("\r", block));
                    block.Clear();
                }
                else
                {
                    block.Add(line);
                }
            }
            if (block.Count > 0) events.Add(string.Join("\r", block));
            return events;
        }

        public void Accept()
        {
            client = listener.AcceptTcpClient();
            stream = client.GetStream();
            log.WriteLine("provider connected");
        }

        /// <summary>Answers SETEV, then STARTEV; false when either is answered with a refusal or the peer left.</summary>
        public bool Handshake()
        {
            return Answer("SETEV", SetEvResult) && Answer("STARTEV", StartEvResult);
        }

        private bool Answer(string request, int result)
        {
            string text = ReadFrame();
            if (text == null) return false;
            string[] fields = text.Split('\t');
            if (fields[0] != request) throw new InvalidDataException("expected " + request + ": " + text);
            SendEvent(string.Format("{0}_ACK\t{1}\t\t{2}", request, fields[1], result));
            return result == 0;
        }

        /// <summary>Sends KEEPALIVE with the number and returns the text of the answer.</summary>
        public string KeepAlive(int number)
        {
            SendEvent("KEEPALIVE\t" + number);
            return ReadFrame();
        }

        public void SendEvent(string text)
        {
            Send(Frame(text));
            log.WriteLine("sent: " + Show(text));
        }

        public void Send(byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        public static byte[] Frame(string text)
        {
            byte[] body = Encoding.ASCII.GetBytes(text);
            byte[] frame = new byte[body.Length + 6];
            int length = body.Length + 2;
            frame[0] = (byte)(length >> 24);
            frame[1] = (byte)(length >> 16);
            frame[2] = (byte)(length >> 8);
            frame[3] = (byte)length;
            frame[4] = 0x02;
            body.CopyTo(frame, 5);
            frame[frame.Length - 1] = 0x03;
            return frame;
        }

        /// <summary>The text of the next frame, or null when the provider has closed the connection.</summary>
        public string ReadFrame()
        {
            byte[] head = ReadBytes(4);
            if (head == null) return null;
            int length = (head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3];
            byte[] body = ReadBytes(length);
            if (body == null) return null;
            if (length < 2 || body[0] != 0x02 || body[length - 1] != 0x03) throw new InvalidDataException("bad frame");
            string text = Encoding.ASCII.GetString(body, 1, length - 2);
            log.WriteLine("received: " + Show(text));
            return text;
        }

        private byte[] ReadBytes(int count)
        {
            byte[] bytes = new byte[count];
            for (int read = 0; read < count; )
            {
                int n = stream.Read(bytes, read, count - read);
                if (n == 0) return null;
                read += n;
            }
            return bytes;
        }

        /// <summary>Prints what still comes in until the provider disconnects.</summary>
        public void WaitForClose()
        {
            try
            {
                while (ReadFrame() != null)
                {
                }
            }
            catch (IOException)
            {
            }
            log.WriteLine("provider disconnected");
        }

        private static string Show(string text)
        {
            return text.Replace("\t", " | ").Replace("\r", Environment.NewLine + "    ");
        }

        public void Dispose()
        {
            if (client != null) client.Close();
            listener.Stop();
        }
    }
}
