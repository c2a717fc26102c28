/*
 * Drives the device manager and its devices through a low-level driver. That driver lists the
 * entries of FTD2XX_STUB_DEVICES (vendor, product, serial, description and TCP port, with entries
 * split by ';') and relays each device's bytes over TCP. Each test first starts a loopback
 * listener, then writes that listener's port into the variable. In finally it clears the variable
 * and stops the listener, so later tests start with no devices listed.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Symelor.Shared.Drivers;
using Symelor.Shared.Drivers.Usb.Ftdi;
using Xunit;

namespace Symelor.Shared.Drivers.Tests
{
    /// <summary>
    /// Runs FtdiDeviceManager, FtdiDevice, FtdiDriver and FtdiPort over the FTD2XX.dll stand-in
    /// (stubs/ftd2xx), which lists the devices named in FTD2XX_STUB_DEVICES and carries their bytes
    /// to a TCP listener. One class, so the tests never change the variable at the same time.
    /// </summary>
    public class FtdiDeviceManagerTests
    {
        /// <summary>
        /// These settings are shared by every test, and each manager is built with them.
        /// </summary>
        private static readonly FtdiSettings Settings = new FtdiSettings
        {
            Baudrate = 562500, DataBits = 8, StopBits = StopBits.One, Parity = Parity.None, ReadTimeOut = 0, WriteTimeOut = 0
        };

        [Fact]
        public void LookupFindsTheNamedDeviceAndCarriesItsBytes()
        {
            // Port 0 lets the system pick a free port, and LocalEndpoint gives the real port once
            // Start has run.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Both entries point at the same listener, but only the first has product D7FC.
            Environment.SetEnvironmentVariable("FTD2XX_STUB_DEVICES",
                $"0403,D7FC,PD000001,Programmer 1460,{port};0403,D7F8,PD000002,Programmer 1364,{port}");
            try
            {
                // The manager filters on vendor 0x0403 and product 0xD7FC, so Single() shows that
                // the D7F8 entry is left out.
                var manager = new FtdiDeviceManager(0x0403, 0xD7FC, Settings);
                var device = (FtdiDevice)manager.Lookup().Single();
                Assert.Equal("PD000001", device.SerialNumber);
                Assert.Equal("Programmer 1460", device.Description);

                var received = new List<byte>();
                var answered = new ManualResetEventSlim();
                // Data can arrive in several chunks on another thread, so the bytes are gathered
                // under a lock and the event is set once all three are in.
                device.DataReceived += (s, e) =>
                {
                    lock (received) received.AddRange(e.Data);
                    if (received.Count >= 3) answered.Set();
                };
                // Opening connects to the listener, so the AcceptTcpClient that follows returns
                // this device's connection.
                Assert.True(device.Open());
                using (var client = listener.AcceptTcpClient())
                {
                    // This bounds each blocking read, so a request that never arrives fails the
                    // test instead of hanging it.
                    client.ReceiveTimeout = 5000;
                    var stream = client.GetStream();
                    device.SendData(new List<byte> { 0x02, 0x10, 0x20 });
                    var request = new byte[3];
                    // A stream read may return fewer bytes than asked for, so the loop keeps
                    // reading until all three have arrived.
                    var count = 0;
                    while (count < 3) count += stream.Read(request, count, 3 - count);
                    Assert.Equal(new byte[] { 0x02, 0x10, 0x20 }, request);

                    stream.Write(new byte[] { 0x06, 0x11, 0x21 }, 0, 3);
                    Assert.True(answered.Wait(5000));
                    Assert.Equal(new byte[] { 0x06, 0x11, 0x21 }, received.ToArray());
                    // The device is open now and still listed, so it stays in the manager's list.
                    Assert.Same(device, manager.Lookup().Single());
                }
                // The device is disposed before finally clears the variable and stops the
                // listener.
                device.Dispose();
            }
            finally
            {
                Environment.SetEnvironmentVariable("FTD2XX_STUB_DEVICES", null);
                listener.Stop();
            }
        }

        [Fact]
        public void OpenAgainAfterTheDeviceWasLostReceivesData()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Environment.SetEnvironmentVariable("FTD2XX_STUB_DEVICES",
                $"0403,D7FC,PD000001,Programmer 1460,{((IPEndPoint)listener.LocalEndpoint).Port}");
            try
            {
                using (var device = new FtdiDeviceManager(0x0403, 0xD7FC, Settings).Lookup().Single())
                {
                    var closed = new ManualResetEventSlim();
                    var received = new ManualResetEventSlim();
                    // Only the Closed state sets the event, and other state changes are ignored.
                    device.DeviceDriverStateChanged += (s, e) => { if (e.DeviceDriverState == DeviceDriverState.Closed) closed.Set(); };
                    device.DataReceived += (s, e) => received.Set();

                    Assert.True(device.Open());
                    // The device drops its connection: the driver reads it as gone and closes.
                    listener.AcceptTcpClient().Close();
                    // Waits until the driver has noticed the dropped connection and closed.
                    Assert.True(closed.Wait(5000));

                    // Opened again without Close, it receives what the device sends.
                    Assert.True(device.Open());
                    using (var client = listener.AcceptTcpClient())
                    {
                        client.GetStream().Write(new byte[] { 0x06 }, 0, 1);
                        Assert.True(received.Wait(5000));
                    }
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("FTD2XX_STUB_DEVICES", null);
                listener.Stop();
            }
        }

        [Fact]
        public void LookupFindsNoneWhenNoDeviceIsNamed()
        {
            // Cleared explicitly so that a value left by another test cannot list a device here.
            Environment.SetEnvironmentVariable("FTD2XX_STUB_DEVICES", null);
            // The low-level driver still loads when the variable is unset, and an unset variable
            // gives an empty list rather than an error.
            Assert.True(FtdiDriver.IsLowLevelDriverAvailable);
            Assert.Empty(new FtdiDeviceManager(0x0403, 0xD7FC, Settings).Lookup());
        }
    }
}
