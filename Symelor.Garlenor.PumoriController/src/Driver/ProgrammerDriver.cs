using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Reflection;
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Shared.Diagnostics;
using Symelor.Shared.Drivers;
using Symelor.Shared.Drivers.Serial;
using Symelor.Shared.Drivers.Usb.Ftdi;
using ByteArrayExtensions = Symelor.Shared.Common.Extensions.ByteArrayExtensions;

namespace Symelor.Garlenor.PumoriController.Driver
{
	/// <summary>
	/// Gemeinsame Schnittstelle zwischen eigener Applikation und einem seriellen Port bzw. 
	/// einem USB <--> RS232 Konverterchip FTDI/FT232H.
	/// </summary>
	public class ProgrammerDriver
	{
		/// <summary>
		/// Steuerzeichen, welches Telegrammstart und Telegrammende kennzeichnet.
		/// </summary>
		private const byte FrameControlChar = 0x7E;

		/// <summary>
		/// FrameReceived wird immer aufgerufen, wenn ein 
		/// neues Datentelegramm empfangen wurde.
		/// </summary>
		public event FrameReceivedEventHandler FrameReceived;

		/// <summary>
		/// ConnectionLost wird immer aufgerufen, wenn die 
		/// Verbindung zum Konverterchip verloren wird.
		/// </summary>
		public event ConnectionLostEventHandler ConnectionLost;

		/// <summary>
		/// FTDI Settings
		/// </summary>
		public static readonly FtdiSettings FtdiSettings = new FtdiSettings
		{
			Baudrate = 562500,
			DataBits = 8,
			StopBits = StopBits.One,
			Parity = Parity.None,
			ReadTimeOut = 0,
			WriteTimeOut = 0
		};

		/// <summary>
		/// Serielle Settings
		/// </summary>
		public static readonly SerialSettings SerialSettings = new SerialSettings()
		{
			BaudRate = 562500, 
			DataBits = 8,
			StopBits = StopBits.One,
			Parity = Parity.None,
		};

		/// <summary>
		/// Der interne Puffer, wo die empfangenen Bytes hineingeschrieben werden.
		/// </summary>
		private List<byte> InputBuffer { get; set; }

		/// <summary>
		/// Das Gerät, welches über einen USB <-> FTDI-Konverterchip mit dem
		/// Kataly-Display kommuniziert.
		/// </summary>
		internal IDevice Device { get; private set; }

		/// <summary>
		/// Kennzeichnet, ob die Firmware am Bedienmodul oder Gerätemodul aktualisiert wird.
		/// </summary>
		internal bool IsInUpdateMode { get; set; }

		/// <summary>
		/// Serialises buffer appends and parsing, since receive callbacks may arrive on different
		/// threads.
		/// </summary>
		private readonly object BufferLock = new object();
		
		/// <summary>
		/// Konstruktor
		/// </summary>
		internal ProgrammerDriver(IDevice device)
		{
			InputBuffer = new List<byte>();
			Device = device;

			// Subscribed for the driver's lifetime; nothing here unsubscribes them.
			device.DataReceived += OnDataReceived;
			device.DeviceDriverStateChanged += OnDeviceDriverStateChanged;
		}

		private void OnDataReceived(object sender, DeviceDataReceivedEventArgs e)
		{
			if (e.Data != null)
			{
				// Parsing runs inside the lock, so FrameReceived handlers run while it is held and
				// must not block on this driver.
				lock(BufferLock)
				{
					InputBuffer.AddRange(e.Data);

					// Daten wurden empfangen, Daten auswerten	
					AnalyzeInputBuffer();
				}
			}
		}

		private void OnDeviceDriverStateChanged(
			object sender, 
			DeviceDriverStateEventArgs e)
		{
			// Erroneous counts as a lost connection, and so does an open port that closes without
			// being closed (the driver's receive loop found the device gone); other state changes
			// are ignored.
			bool closedByItself = e.DeviceDriverState == DeviceDriverState.Closed &&
			                      LastDeviceDriverState == DeviceDriverState.Open;
			LastDeviceDriverState = e.DeviceDriverState;
			if ((e.DeviceDriverState == DeviceDriverState.Erroneous || closedByItself) &&
			    ConnectionLost != null)
			{
				ConnectionLost(this, new ConnectionLostEventArgs());
			}
		}

		/// <summary>
		/// The state last reported by the device.
		/// </summary>
		private DeviceDriverState LastDeviceDriverState { get; set; }

		/// <summary>
		/// 1. Den Inputbuffer nach Telegrammstart durchsuchen,
		///		<para>
		///		2. welches auch ein Start sein muss, falls vorher 
		///		Teltegrammende gefunden wurde.
		///		</para>
		///		<para>
		///		3. Den Inputbuffer nach Telegrammende durchsuchen,
		///		</para>
		///		<para>
		///		4. welches auch ein Ende sein muss, falls vorher 
		///		Teltegrammstart gefunden wurde.
		///		</para>
		/// </summary>
		private void AnalyzeInputBuffer()
		{
			if(Logger.IsOn)
			{
				Logger.Log(
					MethodBase.GetCurrentMethod(), 
					LogLevel.Debug,
					"Analyze raw bytes: " + 
					ByteArrayExtensions.ToHexStringDebugBigEndian(
						InputBuffer.ToArray()));
			}

			// Splits the buffer into 0x7E-delimited frames, raising FrameReceived for each
			// complete one and keeping an unfinished tail.
			var indexStart = -1;
			int indexEnd;

			// looking for start sequence...
			for (var i = 0; i < InputBuffer.Count; i++)
			{
				// A 0x7E followed by another 0x7E is skipped, so of a run 7E 7E the second byte
				// becomes the start.
				if (InputBuffer[i] == FrameControlChar &&
					(i == InputBuffer.Count - 1 ||
					InputBuffer[i + 1] != FrameControlChar))
				{
					indexStart = i;
					break;
				}
			}

			// With no start byte anywhere, all buffered bytes are discarded, as they cannot belong
			// to a frame.
			if (indexStart == -1)
			{
				// Es ist noch nicht einmal der Start vorhanden,
				// übertragung gleich abbrechen
				InputBuffer = new List<byte>();
				return;
			}

			// Looking for end sequence...
			indexEnd = -1;

			// Bytes before indexStart stay in the buffer until the frame is removed, and then go
			// with it.
			for (var i = (indexStart+1); i < InputBuffer.Count; i++)
			{
				if (InputBuffer[i] == FrameControlChar)
				{
					indexEnd = i;
					// Count includes both delimiters; start at 2 and end at 6 gives 5 bytes.
					var count = 1 + indexEnd - indexStart;

					FireFrameReceivedEvent(
						InputBuffer.GetRange(indexStart, count));
					
					// When the frame ends the buffer, it is replaced rather than trimmed, and the
					// loop then exits because Count is 0.
					if (InputBuffer.Count == indexEnd + 1)
					{
						InputBuffer = new List<byte>();
					}
					else
					{
						// Drops everything up to the end byte and recurses to parse what remains;
						// with no end byte, the partial frame waits for more data.
						InputBuffer.RemoveRange(0, indexEnd + 1);
						AnalyzeInputBuffer();
						return;
					}
				}
			}
		}

		private void FireFrameReceivedEvent(List<byte> frame)
		{
			if (FrameReceived != null)
			{
				// Handlers get a fresh array, independent of the buffer.
				FrameReceived(this, new FrameReceivedEventArgs(frame.ToArray()));
			}
		}

		private void FireConnectionLostEvent()
		{
			if (ConnectionLost != null)
			{
				// Unlike the state-change path, this passes null event data.
				ConnectionLost(this, null);
			}
		}

		#region IDevice methods actually used

		/// <summary>
		/// Initialisiert die USB <--> RS232 Konverterchip FTDI/FT232H nach deren Instantierung.
		/// </summary>
		/// <returns>True, falls FTDI/FT232H erfolgreich initialisiert wurde. <para>False, falls 
		/// FTDI/FT232H nicht initialisiert wurde.</para></returns>
		public bool Open()
		{
			// Opening, closing and sending pass straight to the device, with no framing added
			// here.
			return Device.Open();
		}

		/// <summary>
		/// Schließt die USB <-> RS232 Verbindung zu der Datenkommunikationsschicht auf der Applikationsebene.
		/// </summary>
		public void Close()
		{
			Device.Close();
		}

		/// <summary>
		/// Verschickt per USB <--> RS232 die Payload zum Kataly-Display.
		/// </summary>
		/// <param name="data">Byte array, welches zum Kataly-Display versendet wird.</param>
		public void SendData(List<Byte> data)
		{
			Device.SendData(data);
		}

		#endregion
	}
}
