// Stand-in for the desk card reader's USB link: it listens on 127.0.0.1 on a free port, where the
// FTD2XX.dll stand-in (stubs/ftd2xx) carries an opened FTDI device's bytes, hands them to the desk
// reader stand-in (DeskReaderStub) and carries the reader's replies back.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Symelor.Shared.Drivers;

namespace Symelor.Stubs.CardReader
{
    public sealed class DeskReaderServer : IDisposable
    {
        private readonly TcpListener _Listener = new TcpListener(IPAddress.Loopback, 0);
        private volatile TcpClient _Client;

        public DeskReaderServer(DeskReaderStub reader)
        {
            Reader = reader;
            Reader.DataReceived += OnReplied;
            Reader.Open();
            _Listener.Start();
            Port = ((IPEndPoint)_Listener.LocalEndpoint).Port;
            _Listener.BeginAcceptTcpClient(OnAccepted, null);
        }

        public DeskReaderStub Reader { get; }

        /// <summary>The port on 127.0.0.1 to name in FTD2XX_STUB_DEVICES.</summary>
        public int Port { get; }

        /// <summary>While set, the link carries nothing from the reader back to the host.</summary>
        public bool IsSilent { get; set; }

        public void Dispose()
        {
            _Listener.Stop();
            _Client?.Close();
        }

        private void OnReplied(object sender, DeviceDataReceivedEventArgs e)
        {
            var client = _Client;
            if (!IsSilent && client != null)
            {
                try
                {
                    client.GetStream().Write(e.Data.ToArray(), 0, e.Data.Count);
                }
                catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    // The host closed the link: like the reader on an unplugged cable, the reply is lost.
                }
            }
        }

        /// <summary>Each opening of the device is a new connection; it takes the place of the last.</summary>
        private void OnAccepted(IAsyncResult result)
        {
            TcpClient client;
            try
            {
                client = _Listener.EndAcceptTcpClient(result);
            }
            catch (Exception)
            {
                return;
            }
            _Client?.Close();
            _Client = client;
            _Listener.BeginAcceptTcpClient(OnAccepted, null);

            NetworkStream stream = client.GetStream();
            var buffer = new byte[256];
            int count;
            try
            {
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    Reader.SendData(buffer.Take(count).ToList());
                }
            }
            catch (IOException)
            {
            }
        }
    }
}
