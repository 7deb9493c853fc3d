// Stand-in for a public-address lookup service (such as the one Server.cs asks for its address):
// a small HTTP server on 127.0.0.1 answering every request with the caller's address as plain text.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace AddressEcho
{
    public static class AddressEchoServer
    {
        private static readonly object s_Lock = new object();
        private static string s_Url;

        // Starts the server once (on a free port) and returns its URL, "http://127.0.0.1:PORT/".
        public static string Start()
        {
            lock (s_Lock)
            {
                if (s_Url == null)
                {
                    var listener = new TcpListener(IPAddress.Loopback, 0);
                    listener.Start();
                    s_Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
                    new Thread(() => Serve(listener)) { IsBackground = true, Name = "AddressEcho" }.Start();
                }
                return s_Url;
            }
        }

        // One request at a time: read the request head, answer, close.
        private static void Serve(TcpListener listener)
        {
            while (true)
            {
                try
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    {
                        var reader = new StreamReader(stream, Encoding.ASCII);
                        while (!string.IsNullOrEmpty(reader.ReadLine()))
                        {
                        }
                        string address = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();
                        byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: "
                            + address.Length + "\r\nConnection: close\r\n\r\n" + address);
                        stream.Write(answer, 0, answer.Length);
                    }
                }
                catch (Exception e) when (e is IOException || e is SocketException)
                {
                }
            }
        }
    }
}
