/*
 * Downloads a recording from a server over TLS and appends it to a local .ts file, exchanging
 * length-framed binary commands. Public send methods connect on demand and build a command body in
 * an in-memory stream with the write_ helpers. They then send an 8-byte big-endian size followed
 * by the body, holding writeLock the whole time. After the TLS handshake, an asynchronous read
 * loop (startNextCommand, waitForFirstInput, waitForMoreInput) collects bytes in receptionBuffer
 * and splits them into frames. executeCommand passes each body to a received handler, which parses
 * fields with the read_ helpers and raises _SIGNALS events. init must run before any send, and
 * sendStartDownload opens the file that the packet handlers append to and the acks report on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Net.Security;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Text;

using Debugging;

namespace PririVia
{
	public class DownloaderServer
	{
		#region Declarations 

		/// <summary>
		/// Connection and request fields, all filled by init from the settings list; the
		/// credentials and ids are sent as strings in start and screenshot requests.
		/// </summary>
		private string dlServerHostName;
		private int dlServerPort;
		private string dlServerClientUsername;
		private string dlServerClientPassword;
		private string dlServerCustomernumber;
		private string dlServerShowFilename;
		private string dlServerRecshowid;
		/// <summary>
		/// Null means no connection; the read callbacks set it to null when the server closes the
		/// stream or a read fails, which makes the next send reconnect.
		/// </summary>
		private TcpClient tcpClient;
		private SslStream sslStream;

		/// <summary>
		/// Body length of the frame currently awaited; startNextCommand sets it from a frame
		/// header, and waitForMoreInput reads it when deciding whether the body is complete.
		/// </summary>
		private int blockSize;
		/// <summary>
		/// Holds the body of the command being handled, positioned after its 8-byte type, so the
		/// read_ helpers consume its fields in order.
		/// </summary>
		private MemoryStream b_inputstream;
		private MemoryStream receptionBuffer;	// temporary storage of messages recieved from server
		private byte[] commandInputBuffer;
		/// <summary>
		/// Wraps the TLS stream; only the frame size and the finished body are written to it.
		/// </summary>
		private BufferedStream bufferedStream;
		/// <summary>
		/// Outgoing body is built here through b_bufferedStream and replaced with an empty stream
		/// after every send.
		/// </summary>
		private MemoryStream b_outputstream;
		private BufferedStream b_bufferedStream;

		/// <summary>
		/// The numeric value travels as the first 8 bytes, big-endian, of every frame body in both
		/// directions.
		/// </summary>
		private enum RequestType
		{
			CloseConnection = 0,
			PrepareDownload = 1,
			StartDownload = 2,
            StopDownload = 3,
			GetScreenshot = 4,
			DownloadPacket = 5,
			DownloadFinished = 6,
		};

		/// <summary>
		/// Target of every BeginRead; each callback appends the bytes it got into receptionBuffer
		/// before the next read reuses it.
		/// </summary>
		private byte[] buffer = new byte[2048];
		/// <summary>
		/// One-permit semaphore that serializes the send methods, so two command bodies never
		/// interleave on the wire.
		/// </summary>
		private Semaphore writeLock;
		/// <summary>
		/// One-permit semaphore taken by connectToServer and returned by whichever setup callback
		/// finishes, so senders can block until a connection attempt has settled.
		/// </summary>
		private Semaphore connSetupLock;
		private static string TAG = "PririVia/DownloaderServer";

		private string showFileName;
		private static string _streamEnding = ".ts";
		/// <summary>
		/// File receiving the download, opened by sendStartDownload and written by
		/// receivedDownloadPacket.
		/// </summary>
		private FileStream showFileStream;
		/// <summary>
		/// Highest progress percent reported so far; packets only raise a signal and send an ack
		/// when the server's percent goes above it.
		/// </summary>
		private int finishedPercent;

		/// <summary>
		/// Rate window: bytes counted since calcStartTime, turned into currentRate once more than
		/// 500 ms have passed.
		/// </summary>
		private long calcBytesReceived;
		private DateTime calcStartTime;
		private float currentRate;

		private long totalBytesReceived;

		#endregion


		#region Constructors and Destructors

		public DownloaderServer ()
		{
			RalvavioDebug.Log(DownloaderServer.TAG + " DownloaderServer()");

			totalBytesReceived = 0;
			showFileStream = null;
			finishedPercent = 0;

			// Creates the data directory up front so sendStartDownload can open its file there
			// without checking.
			RalvavioDebug.Log(DownloaderServer.TAG + " dataPath: " + GetDataPath());
			if(!Directory.Exists(GetDataPath()))
			{
				Directory.CreateDirectory(GetDataPath());
			}

			tcpClient = null;
			// Created with zero permits and released once, so each semaphore starts with its
			// single permit free.
			writeLock = new Semaphore(0, 1);
			writeLock.Release(1);

			connSetupLock = new Semaphore(0, 1);
			connSetupLock.Release(1);

			// Saving settings stops any running download through sendStopDownload, which connects
			// first if needed.
			_SIGNALS.Instance.SAVE_SETTINGS +=saveSettings;
		}

		/// <summary>
		/// Returns a directory ending in a separator, so callers append a file name directly:
		/// HOME-based on Unix and macOS, HOMEDRIVE plus HOMEPATH on Windows.
		/// </summary>
		static string GetDataPath()
		{
			string dataPath;
			if(Environment.OSVersion.Platform == PlatformID.MacOSX ||
				   Environment.OSVersion.Platform == PlatformID.Unix)
			{
				dataPath = Environment.GetEnvironmentVariable("HOME") + "/zenlaraData/";
			}
			else
			{
				// Windows.
				dataPath = Environment.ExpandEnvironmentVariables("%HOMEDRIVE%%HOMEPATH%") + "\\zenlaraData\\";
			}
			return dataPath;
		}

		public static string GetStreamURL(string recShowId)
		{
			return "file://" + GetDataPath() + recShowId + _streamEnding;
		}

		#endregion


		#region Public functions

		public void saveSettings(LocalStorage localStorage)
		{
			RalvavioDebug.Log(DownloaderServer.TAG + " saveSettings()");
			sendStopDownload();
		}

		/// <summary>
		/// Each key must be present, because IndexOfKey returns -1 for a missing key and
		/// GetByIndex(-1) throws; the port must parse as an integer.
		/// </summary>
		public void init(SortedList dlServerData)
		{
			RalvavioDebug.Log(DownloaderServer.TAG + " init()");
			
			dlServerHostName = dlServerData.GetByIndex(dlServerData.IndexOfKey("dlServerHostName")).ToString();
			RalvavioDebug.Log(DownloaderServer.TAG + " init(): dlServerHostName:" + dlServerHostName);

			dlServerPort = Convert.ToInt32(dlServerData.GetByIndex(dlServerData.IndexOfKey("dlServerPort")).ToString());
			RalvavioDebug.Log(DownloaderServer.TAG + " init(): dlServerPort:" + dlServerPort);
			
			dlServerClientUsername = dlServerData.GetByIndex(dlServerData.IndexOfKey("dlServerClientUsername")).ToString();
			RalvavioDebug.Log(DownloaderServer.TAG + " init():  dlServerClientUsername:" + dlServerClientUsername);

			dlServerClientPassword = dlServerData.GetByIndex(dlServerData.IndexOfKey("dlServerClientPassword")).ToString();
			RalvavioDebug.Log(DownloaderServer.TAG + " init(): dlServerClientPassword: ***");

			dlServerCustomernumber = dlServerData.GetByIndex(dlServerData.IndexOfKey("dlServerCustomernumber")).ToString();
			RalvavioDebug.Log(DownloaderServer.TAG + " init(): dlServerCustomernumber:" + dlServerCustomernumber);

			dlServerShowFilename = dlServerData.GetByIndex(dlServerData.IndexOfKey("dlServerShowFilename")).ToString();
			RalvavioDebug.Log(DownloaderServer.TAG + " init(): dlServerShowFilename:" + dlServerShowFilename);

			dlServerRecshowid = dlServerData.GetByIndex(dlServerData.IndexOfKey("dlServerRecshowid")).ToString();
			RalvavioDebug.Log(DownloaderServer.TAG + " init(): dlServerRecshowid:" + dlServerRecshowid);
		}
		#endregion

		#region Communication helper
		/// <summary>
		/// Writes the frame size straight to the TLS-side stream, big-endian, with the lowest byte
		/// in the last slot; a body of 300 bytes gives 00 00 00 00 00 00 01 2C.
		/// </summary>
		public void write_size_to_bufferedwriter(long input)
		{
			bufferedStream.Flush();

			byte[] m_bytearray = new byte[8];
			for (int i = 0; i < 8; i++)
			{
				int value = (int)((input >> i * 8) & 0xFF);
				if(value < 128)
				{
					m_bytearray[7-i] = (byte)value;
				}
				else
				{
					m_bytearray[7-i] = (byte)(value-256);
				}
			}
			bufferedStream.Write(m_bytearray, 0, 8);
		}

		/// <summary>
		/// Appends a 64-bit big-endian value to the outgoing body; i = 0 takes the lowest byte and
		/// stores it at index 7.
		/// </summary>
		public void write_quint64(long input)
		{
			b_bufferedStream.Flush();

			byte[] m_bytearray = new byte[8];
			for (int i = 0; i < 8; i++)
			{
				int value = (int)((input >> i * 8) & 0xFF);
				if(value < 128)
				{
					m_bytearray[7-i] = (byte)value;
				}
				else
				{
					m_bytearray[7-i] = (byte)(value-256);
				}
			}
			b_bufferedStream.Write(m_bytearray, 0, 8);
		}

		/// <summary>
		/// Rebuilds a big-endian 64-bit value by shifting the total left one byte per step; bytes
		/// 00..00 01 02 give 1*256+2 = 258.
		/// </summary>
		public long read_quint64()
		{
			long value = 0;
			byte[] m_bytearray = new byte[8];

			b_inputstream.Read( m_bytearray, 0, 8 );
			
			for (int i = 0; i < 8; i++)
			{
				if(m_bytearray[i] < 0)
				{
					value = value * 256 + ((long)m_bytearray[i] + 256);
				}
				else
				{
					value = value * 256 + (long)m_bytearray[i];
				}
			}

			return value;
		}

		/// <summary>
		/// Same layout as write_quint64 with 4 bytes, used for string and byte array lengths.
		/// </summary>
		public void write_quint32(int input)
		{
			b_bufferedStream.Flush();

			byte[] m_bytearray = new byte[4];
			for (int i = 0; i < 4; i++)
			{
				int value = (input >> i * 8) & 0xFF;
				if(value < 128)
				{
					m_bytearray[3-i] = (byte)value;
				}
				else
				{
					m_bytearray[3-i] = (byte)(value-256);
				}
			}
			
			b_bufferedStream.Write(m_bytearray, 0, 4);
		}

		/// <summary>
		/// Big-endian 32-bit read; FF FF FF FF wraps to -1 in int arithmetic, which read_qstring
		/// and read_bytearray treat as an empty marker.
		/// </summary>
		public int read_quint32()
		{
			int value = 0;
			byte[] m_bytearray = new byte[4];

			b_inputstream.Read( m_bytearray, 0, 4 );
			
			for (int i = 0; i < 4; i++)
			{
				if(m_bytearray[i] < 0)
				{
					value = value * 256 + ((int)m_bytearray[i] + 256);
				}
				else
				{
					value = value * 256 + (int)m_bytearray[i];
				}
			}
			return value;
		}
		
		public void write_boolean(bool value)
		{
			b_bufferedStream.Flush();

			byte[] m_bytearray = new byte[1];
			if(value)
			{
				m_bytearray[0] = 0x01;
			}
			else
			{
				m_bytearray[0] = 0x00;
			}
			b_bufferedStream.Write(m_bytearray, 0, 1);
		}

		/// <summary>
		/// Reads one byte; only 0x01 yields true, and when the body is exhausted the preset zero
		/// leaves the result false.
		/// </summary>
		public bool read_boolean()
		{
			byte[] input = new byte[4];
			input[0] = (byte)0x00;
			b_inputstream.Read(input, 0, 1);
			return (input[0] == 0x01 ? true : false);
		}

		/// <summary>
		/// The length prefix is the UTF-16 byte count (two per char), followed by big-endian UTF-16
		/// bytes; "ab" is sent as 00 00 00 04 00 61 00 62.
		/// </summary>
		public void write_qstring(string input)
		{
			write_quint32(input.Length*2);
			byte[] encoded = System.Text.Encoding.BigEndianUnicode.GetBytes(input);
			b_bufferedStream.Flush();
			b_bufferedStream.Write(encoded, 0, encoded.Length);
		}

		/// <summary>
		/// A length of -1 means no string and gives an empty result; any other length is read as
		/// that many UTF-16BE bytes.
		/// </summary>
		public string read_qstring()
		{
			string value = string.Empty;
			int size = read_quint32();
			if (size == -1)
			{
				return value;
			}
			byte[] fromserver = new byte[size ];
			b_inputstream.Read(fromserver, 0, size);
			value = System.Text.Encoding.BigEndianUnicode.GetString(fromserver);
			return value;
		}

		public void write_bytearray(byte[] input)
		{
			write_quint32(input.Length);
			b_bufferedStream.Write(input, 0, input.Length);
		}

		/// <summary>
		/// Returns null when the length prefix is -1 or the other listed marker value; otherwise
		/// reads that many bytes.
		/// </summary>
		public byte[] read_bytearray()
		{
			int size = read_quint32();
			byte[] value = null;
			if (size != 0x7510F030 && size != -1)
			{
				value = new byte[size];
				b_inputstream.Read(value, 0, size);
			}
			return value;
		}

		/// <summary>
		/// Returns a new stream holding everything after the first deleteHeadSize bytes, positioned
		/// at 0; a 20-byte stream with head 8 gives a 12-byte stream.
		/// </summary>
		private MemoryStream deleteFromMemoryStream(MemoryStream inputStream, int deleteHeadSize)
		{
			byte[] newArray = new byte[inputStream.Length-deleteHeadSize];
			inputStream.Seek(deleteHeadSize, SeekOrigin.Begin);
			inputStream.Read(newArray, 0, (int)(inputStream.Length - deleteHeadSize));

			MemoryStream retMemoryStream = new MemoryStream();
			retMemoryStream.Write(newArray, 0, newArray.Length);
			retMemoryStream.Seek(0, SeekOrigin.Begin);	// So that it can be read from the beginning
			return retMemoryStream;
		}

		#endregion


		#region Internal functions
		
		/*
		 * Gets called when there is something to read on the stream.
		 */
		private void waitForMoreInput (IAsyncResult iAsyncResult)
		{	
			// Continuation read, used after a header has been parsed and blockSize is known but
			// the body is not yet complete.
			SslStream sslStream = iAsyncResult.AsyncState as SslStream;
			
			try
			{
				int bytesread = sslStream.EndRead(iAsyncResult);
				// New bytes always go at the end of the buffer, because earlier reads may have
				// moved the position.
				receptionBuffer.Seek(receptionBuffer.Length, SeekOrigin.Begin);
				receptionBuffer.Write(this.buffer, 0, bytesread);
				
				// Zero bytes means the server closed the stream; no new read is issued, and
				// clearing tcpClient makes the next send reconnect.
				if (bytesread == 0)
				{
					this.tcpClient = null;
				}		
				else if (receptionBuffer.Length >= blockSize)
				{
					byte[] commandBlock = new byte[blockSize];
					receptionBuffer.Seek(0, SeekOrigin.Begin);
					receptionBuffer.Read(commandBlock, 0, blockSize);
					receptionBuffer = deleteFromMemoryStream(receptionBuffer, blockSize);

					executeCommand(commandBlock);
					startNextCommand();
				}
				else
				{
					sslStream.BeginRead(this.buffer, 0, this.buffer.Length, new AsyncCallback(this.waitForMoreInput), sslStream);
				}
			}
			catch (Exception e)
			{
				RalvavioDebug.Log(DownloaderServer.TAG + " waitForMoreInput exception: " + e.Message);
				this.tcpClient = null;
			}
		}

		/*
		 * First read-access on the stream. This function handles eventual connection 
		 * termination, exceptions and resending of a message to the server or ends the 
		 * server association leaving this object in a waiting state.
		 */
		private void waitForFirstInput(IAsyncResult iAsyncResult)
		{
			// Read used while fewer than 8 header bytes are buffered.
			SslStream sslStream = iAsyncResult.AsyncState as SslStream;
			
			try
			{
				int bytesread = sslStream.EndRead(iAsyncResult);
				
				// write to the receptionbuffer
				receptionBuffer.Seek(receptionBuffer.Length , SeekOrigin.Begin);
				receptionBuffer.Write(this.buffer, 0, bytesread);

				// connection termination test
				if (bytesread == -1)
				{
					this.tcpClient = null;
				}
				else if (bytesread >= 8)
				{
					startNextCommand();
				}
				else if (bytesread > 0)
				{
					sslStream.BeginRead(this.buffer, 0, this.buffer.Length, new AsyncCallback(this.waitForFirstInput), sslStream);	
				}
				else
				{
					this.tcpClient = null;
				}
			}
			catch (Exception)
			{
				RalvavioDebug.Log(DownloaderServer.TAG + " waitForFirstInput within catch: Connection closed by server!");
				this.tcpClient = null;
			}
		} 


		/*
		 * Handle the incoming command: split the header and block from 
		 * each other and execute the command.
		 */
		private void startNextCommand()
		{
			// Each path below either runs a complete command or leaves exactly one BeginRead
			// pending, which keeps the read loop alive.
			if (receptionBuffer.Length >= 8)
			{
				
				byte[] header = new byte[8];
				receptionBuffer.Seek(0, SeekOrigin.Begin);	// So that it can be read from the beginning
				receptionBuffer.Read(header, 0, 8);
				receptionBuffer = deleteFromMemoryStream(receptionBuffer, 8);
				

				// Decodes the big-endian header by adding byte[7-i] * 256^i; header 00 00 00 00 00
				// 00 01 0A gives 256+10 = 266.
				blockSize = 0;
				for (int i = 7; i >= 0; i--) 
				{
					blockSize += (int)Math.Pow(2, i * 8) * header[7-i];
				}

				// If the whole body is already buffered it runs at once, and recursion handles any
				// further complete frames; otherwise blockSize stays set for waitForMoreInput.
				if (receptionBuffer.Length >= blockSize)
				{
					byte[] commandBlock = new byte[blockSize];
					receptionBuffer.Seek(0, SeekOrigin.Begin);
					receptionBuffer.Read(commandBlock, 0, blockSize);
					receptionBuffer = deleteFromMemoryStream(receptionBuffer, blockSize);

					executeCommand(commandBlock);
					startNextCommand();
				}
				else
				{
					sslStream.BeginRead(this.buffer, 0, this.buffer.Length, new AsyncCallback(this.waitForMoreInput), sslStream);
				}
			}
			else
			{
				sslStream.BeginRead(this.buffer, 0, this.buffer.Length, new AsyncCallback(this.waitForFirstInput), sslStream);
			}
		}

		/*
		 * Read the commands switch value and call the appropriate functions.
		 */
		private void executeCommand(byte[] inputBuffer)
		{
			int result = 0;
			// A fresh stream per command, with Position 8 skipping the type so handler reads start
			// at the first field.
			b_inputstream = new MemoryStream();
			b_inputstream.Write(inputBuffer, 0, inputBuffer.Length);
			b_inputstream.Position = 8;
			// Type decoded like the frame header; a body starting 00 00 00 00 00 00 00 05 goes to
			// receivedDownloadPacket.
			for (int i = 7; i > -1; i--) 
			{
				result +=  (int)Math.Pow(2, i * 8) * inputBuffer[7-i];
			}
			
			switch (result)
			{
				// PrepareDownload is accepted without action; CloseConnection and unknown values
				// fall to the default case and are only logged.
				case (int)RequestType.PrepareDownload:
				{
					break;
				}
				case (int)RequestType.StartDownload:
				{
					receivedStartDownload();
					break;
				}
				case (int)RequestType.StopDownload:
				{
					receivedStopDownload();
					break;
				}
				case (int)RequestType.GetScreenshot:
				{
					receivedGetScreenshot();
					break;
				}
				case (int)RequestType.DownloadPacket:
				{
					receivedDownloadPacket();
					break;
				}
				case (int)RequestType.DownloadFinished:
				{
					receivedDownloadFinished();
					break;
				}
				default:
				{
					RalvavioDebug.Log(DownloaderServer.TAG + " unknown answerType: " + result);
					break;
				}
			}
		}


		/*
		 * Connect to the server.
		 */
		private void onBeginAuthenticateAsClient(IAsyncResult result)
		{
			RalvavioDebug.Log(DownloaderServer.TAG + " onAuthenticateAsClient " + result);
			sslStream = null;

			try
			{
				// The stream passed as state by onConnectedToServer is stored in the field here,
				// and the send methods and the read loop use that field.
				sslStream = result.AsyncState as SslStream;
				sslStream.EndAuthenticateAsClient(result);
				
				// Every connection gets new output buffers and an empty reception buffer, so bytes
				// from an earlier connection are never reused.
				this.bufferedStream = new BufferedStream(sslStream);
				b_outputstream = new MemoryStream();
				b_bufferedStream = new BufferedStream(b_outputstream);
				
				this.sslStream.ReadTimeout = 2000;
				this.receptionBuffer = new MemoryStream();
				// The read loop is armed before the setup permit is returned, so it is already in
				// place when waiting senders start writing.
				this.startNextCommand();
				connSetupLock.Release(1);
			}
			catch (Exception e) 
			{	
				RalvavioDebug.Log(DownloaderServer.TAG + " connectionCallback exception reached " + e.Message + e.HelpLink);
				// The permit is returned only when the stream was obtained; in that case the
				// stream is disposed and the field cleared.
				if (sslStream != null)
				{
					sslStream.Dispose();
					sslStream = null;
					connSetupLock.Release(1);
				}
			}
		}

		/// <summary>
		/// Accepts the server certificate only when there are no policy errors at all, for example
		/// no name mismatch or chain error.
		/// </summary>
		public static bool doValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			RalvavioDebug.Log(DownloaderServer.TAG + " doValidateServerCertificate " + sslPolicyErrors);
			return sslPolicyErrors == SslPolicyErrors.None;
		}



		/*
		 * Connect to the server.
		 */
		private void onConnectedToServer (IAsyncResult iAsyncResult)
		{

			RalvavioDebug.Log(DownloaderServer.TAG + " onConnectedToServer() ");
			if (iAsyncResult != null)
			{
				RalvavioDebug.Log(DownloaderServer.TAG + " onConnectedToServer 0.1 ");	

				RalvavioDebug.Log(DownloaderServer.TAG + " async result onConnected() " + iAsyncResult.AsyncState);
				RalvavioDebug.Log(DownloaderServer.TAG + " onConnectedToServer 0.2 ");	
			}
			else
			{
				RalvavioDebug.Log(DownloaderServer.TAG + " onConnectedToServer 0.3 ");	
				RalvavioDebug.Log("null");
			}
			SslStream sslstream = null;
			try 
			{
				RalvavioDebug.Log(DownloaderServer.TAG + " onConnectedToServer 1 ");
				// Success is judged by tcpClient.Connected; on success the handshake continues and
				// onBeginAuthenticateAsClient returns the setup permit later.
				if (this.tcpClient != null && this.tcpClient.Connected)
				{
					RalvavioDebug.Log(DownloaderServer.TAG + " onConnectedToServer 2 ");
					// Passing false disposes the network stream together with the TLS stream.
					sslstream = new SslStream(this.tcpClient.GetStream(), false,	
											new RemoteCertificateValidationCallback(DownloaderServer.doValidateServerCertificate));

					RalvavioDebug.Log(DownloaderServer.TAG + " onConnectedToServer 3 ");	
					
					// The host name is checked against the certificate; TLS 1.2 or 1.3 only, no
					// client certificates, and no revocation check.
					sslstream.BeginAuthenticateAsClient(this.dlServerHostName, null, 
									System.Security.Authentication.SslProtocols.Tls12 | 
									System.Security.Authentication.SslProtocols.Tls13, false, 
												new AsyncCallback(this.onBeginAuthenticateAsClient),sslstream);
				}
				else
				{
					RalvavioDebug.Log(DownloaderServer.TAG + " onConnectedToServer 4 ");	
					// A failed connect returns the permit here and reports the server offline
					// through the signal with false and an empty string.
					connSetupLock.Release(1);
					if (_SIGNALS.Instance.MANAGEMENT_SERVER_IS_ONLINE != null) 
					{
						_SIGNALS.Instance.MANAGEMENT_SERVER_IS_ONLINE(false, DateTime.Now, string.Empty);
					}
				}
			}
			catch (Exception e) 
			{
				RalvavioDebug.Log(DownloaderServer.TAG + " exception in onConnected() " + e.Message);
				if (sslstream != null)
				{
					sslstream.Dispose();
					sslstream = null;
				}
				// Any exception during setup returns the permit, so senders waiting on
				// connSetupLock are not blocked.
				connSetupLock.Release(1);
			}
		}
		
		/*
		 * Setup a new connection.
		 */
		public void connectToServer()
		{
			RalvavioDebug.Log(DownloaderServer.TAG + " connectToServer() " + this.dlServerHostName + " " + this.dlServerPort);
			
			if (tcpClient == null)
			{
				RalvavioDebug.Log(DownloaderServer.TAG + " tcpClient is null");	
			}
			else
			{
				RalvavioDebug.Log(DownloaderServer.TAG + " tcpClient.Connected: " + tcpClient.Connected);	
			}
			
			// Only a missing or disconnected client starts a new attempt; an existing TcpClient
			// object is reused.
			if ((this.tcpClient == null) || (this.tcpClient.Connected == false))
			{
				RalvavioDebug.Log(DownloaderServer.TAG + " connectToServer() 1");	

				if (this.tcpClient == null)
				{
					this.tcpClient = new TcpClient();
				}

				RalvavioDebug.Log(DownloaderServer.TAG + " connectToServer() 2");	
				this.tcpClient.SendTimeout = 1000;
				this.tcpClient.ReceiveTimeout = 1000;
				RalvavioDebug.Log(DownloaderServer.TAG + " connectToServer() 3");	
				IAsyncResult result = tcpClient.BeginConnect(this.dlServerHostName, this.dlServerPort,
							new AsyncCallback(this.onConnectedToServer), null);
				RalvavioDebug.Log(DownloaderServer.TAG + " connectToServer() 4");	
				// Takes the single setup permit; the setup callbacks return it, and that is what
				// callers' WaitOne then Release pair waits for.
				connSetupLock.WaitOne();
				// Waits up to one second for the connect itself and only logs a timeout if it
				// still fails.
				result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(1));
				if(!this.tcpClient.Connected)
				{
					RalvavioDebug.Log(DownloaderServer.TAG + " Timeout when trying to connect to server!");	
				}
			}
		}
		
		/*
		 * Send a message to the server that asks for a wanted file.
		 */
		public void sendStartDownload()
		{
			RalvavioDebug.Log(DownloaderServer.TAG + " sendStartDownload()");
			// Held across connect, body assembly and write; the finally block returns it even when
			// a step throws.
			writeLock.WaitOne();
			try
			{
			
			connectToServer();
			// Blocks until any connection setup has returned its permit, then releases it right
			// away to leave it free.
			connSetupLock.WaitOne();
			connSetupLock.Release();
			
			if (this.tcpClient != null && this.tcpClient.Connected)
			{
				long fileOffset = 0;
				// Append mode keeps existing bytes, and its length becomes the resume offset sent
				// to the server; a file already holding 1,000,000 bytes sends 1000000. ReadWrite
				// sharing lets readers open the file while it grows.
				showFileStream = File.Open(GetDataPath() + dlServerRecshowid + _streamEnding, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
				fileOffset = showFileStream.Length;
				RalvavioDebug.Log(DownloaderServer.TAG + " fileOffset: " + fileOffset);
				RalvavioDebug.Log(DownloaderServer.TAG + " b_bufferedStream.Length: " + b_bufferedStream.Length);
				
				// Body layout: type, username, password, customer number, show file name,
				// recording id, byte offset.
				write_quint64((int)RequestType.StartDownload);
				write_qstring(this.dlServerClientUsername);
				write_qstring(this.dlServerClientPassword);
				write_qstring(this.dlServerCustomernumber);
				write_qstring(this.dlServerShowFilename);
				write_qstring(this.dlServerRecshowid);
				write_quint64(fileOffset);
				b_bufferedStream.Flush();	// flush again to get the correct length of the command size
				
				// b_bufferedStream.Length is the body size once flushed; only that many bytes of
				// the MemoryStream's backing array are sent, because GetBuffer can return a larger
				// array.
				write_size_to_bufferedwriter(b_bufferedStream.Length);
				bufferedStream.Write(b_outputstream.GetBuffer(), 0, (int)b_bufferedStream.Length);
				bufferedStream.Flush();

				// get ready for next command
				b_outputstream = new MemoryStream();
				b_bufferedStream = new BufferedStream(b_outputstream);
			}
			
			}
			finally
			{
				writeLock.Release(1);
			}
		}		

		/*
		 * Send a message to the server that asks to stop the connection.
		 */
		public void sendStopDownload()
		{
			RalvavioDebug.Log(DownloaderServer.TAG + " sendStopDownload()");
			writeLock.WaitOne();
			try
			{
			
			connectToServer();
			connSetupLock.WaitOne();
			connSetupLock.Release();
			
			if (this.tcpClient != null && this.tcpClient.Connected)
			{
				// A stop request is the type alone, with no fields.
				write_quint64((int)RequestType.StopDownload);
				b_bufferedStream.Flush();	// flush again to get the correct length of the command size
				
				write_size_to_bufferedwriter(b_bufferedStream.Length);
				bufferedStream.Write(b_outputstream.GetBuffer(), 0, (int)b_bufferedStream.Length);
				bufferedStream.Flush();

				// get ready for next command
				b_outputstream = new MemoryStream();
				b_bufferedStream = new BufferedStream(b_outputstream);
			}
			
			}
			finally
			{
				writeLock.Release(1);
			}
		}		

		/*
		 * Send a message to the server that asks for a screenshot.
		 */
		public void sendGetScreenshot()
		{
			RalvavioDebug.Log(DownloaderServer.TAG + " sendGetScreenshot()");
			writeLock.WaitOne();
			try
			{
			
			connectToServer();
			connSetupLock.WaitOne();
			connSetupLock.Release();
			
			if (this.tcpClient != null && this.tcpClient.Connected)
			{
				// Same fields as a start request, with the offset fixed at 0.
				write_quint64((int)RequestType.GetScreenshot);
				write_qstring(this.dlServerClientUsername);
				write_qstring(this.dlServerClientPassword);
				write_qstring(this.dlServerCustomernumber);
				write_qstring(this.dlServerShowFilename);
				write_qstring(this.dlServerRecshowid);
				write_quint64(0);
				b_bufferedStream.Flush();	// flush again to get the correct length of the command size
				
				write_size_to_bufferedwriter(b_bufferedStream.Length);
				bufferedStream.Write(b_outputstream.GetBuffer(), 0, (int)b_bufferedStream.Length);
				bufferedStream.Flush();

				// get ready for next command
				b_outputstream = new MemoryStream();
				b_bufferedStream = new BufferedStream(b_outputstream);
			}
			
			}
			finally
			{
				writeLock.Release(1);
			}
		}	

		/*
		 * Send a DownloadPacket Ack to the server.
		 */
		public void sendDownloadPacketAck()
		{
			// Called from the read callback once per progress step; it waits here while another
			// send holds writeLock.
			writeLock.WaitOne();
			try
			{
			connectToServer();
			connSetupLock.WaitOne();
			connSetupLock.Release();
			
			if (this.tcpClient != null && this.tcpClient.Connected)
			{
				// Reports the recording id and the current file length, which tells the server how
				// many bytes are on disk.
				write_quint64((int)RequestType.DownloadPacket);
				write_qstring(this.dlServerRecshowid);
				write_quint64(showFileStream.Length);
				b_bufferedStream.Flush();	// flush again to get the correct length of the command size
				
				write_size_to_bufferedwriter(b_bufferedStream.Length);
				bufferedStream.Write(b_outputstream.GetBuffer(), 0, (int)b_bufferedStream.Length);
				bufferedStream.Flush();
			
				// get ready for next command
				b_outputstream = new MemoryStream();
				b_bufferedStream = new BufferedStream(b_outputstream);
			}
			}
			finally
			{
				writeLock.Release(1);
			}
		}
		#endregion


		#region Event receivers
		
		/*
		 * Gets called when a "RecevedStartDownload" message is received from the server.
		 */
		private void receivedStartDownload()
		{
			RalvavioDebug.Log(DownloaderServer.TAG + " receivedStartDownload()");
			
			// Fields are read in the server's order: an exists flag, a result string, a message
			// string.
			bool filexists = read_boolean();
			string result = read_qstring();
			string message = read_qstring();

			RalvavioDebug.Log(DownloaderServer.TAG + " " + filexists + " " + result + " " + message);	

			// Resetting the byte count makes the next packet start a new rate window.
			calcBytesReceived = 0;
			currentRate = 0;

			if(filexists)
			{
				showFileStream.Seek(showFileStream.Length, SeekOrigin.Begin);
			}

			if (_SIGNALS.Instance.RECEIVED_START_DOWNLOAD_SIGNAL != null)
			{
				_SIGNALS.Instance.RECEIVED_START_DOWNLOAD_SIGNAL(filexists,result,message);
			}
		}

		/*
		 * Gets called when a "RecevedDownloadPacket" message is received from the server.
		 */
		private void receivedDownloadPacket()
		{
			// Body: packet bytes, then the progress percent as a string that must parse as an
			// integer.
			byte[] packet = read_bytearray();
			string percent = read_qstring();

			totalBytesReceived += packet.Length;

			showFileStream.Write(packet, 0, packet.Length);

			// The first packet of a window records the start time; later packets add bytes until
			// more than 500 ms have passed.
			if(calcBytesReceived == 0)
			{
				calcStartTime = DateTime.Now;
				calcBytesReceived = packet.Length;
			}
			else
			{
				calcBytesReceived += packet.Length;
				int duration = (int)DateTime.Now.Subtract(calcStartTime).TotalMilliseconds;

				if(duration > 500)	// Update datarate every 0.5 seconds
				{
					// Bits per millisecond, that is kbit/s: 100,000 bytes over 800 ms gives
					// 800,000/800 = 1000. Clearing the count makes the next packet start a new
					// window.
					currentRate = (calcBytesReceived*8)/duration;
					calcBytesReceived = 0;	
				}
			}

			// Signals and acks happen only when the percent rises, so each percent step produces
			// at most one ack.
			if(Convert.ToInt32(percent) > finishedPercent)
			{
				RalvavioDebug.Log(DownloaderServer.TAG + " receivedDownloadPacket(): " + finishedPercent);
				finishedPercent = Convert.ToInt32(percent);

				if (_SIGNALS.Instance.RECEIVED_DOWNLOAD_PACKET_SIGNAL != null)
				{
					_SIGNALS.Instance.RECEIVED_DOWNLOAD_PACKET_SIGNAL(dlServerRecshowid,percent.ToString(),currentRate.ToString());
				}

				sendDownloadPacketAck();
			}
		}

		/*
		 * Gets called when a "recDownloadFinished" message is received from the server.
		 */
		private void receivedDownloadFinished()
		{
			RalvavioDebug.Log(DownloaderServer.TAG + " receivedDownloadFinished()");

			// CanWrite is false once the stream is closed, so a stream that is already closed is
			// not closed again.
			if(showFileStream != null && showFileStream.CanWrite)
			{
				showFileStream.Close();
			}

			if (_SIGNALS.Instance.RECEIVED_DOWNLOAD_FINISHED_SIGNAL != null)
			{
				_SIGNALS.Instance.RECEIVED_DOWNLOAD_FINISHED_SIGNAL(dlServerRecshowid);
			}
		}

		/*
		 * Gets called when a "recStopDownload" message is received from the server.
		 */
		private void receivedStopDownload()
		{
			RalvavioDebug.Log(DownloaderServer.TAG + " receivedStopDownload()");

			// The file is closed before the reply fields are read; the body holds a success flag
			// and a message.
			if(showFileStream != null && showFileStream.CanWrite)
			{
				showFileStream.Close();
			}

			bool stopOK = read_boolean();
			string message = read_qstring();
			
			if (_SIGNALS.Instance.RECEIVED_STOP_DOWNLOAD_SIGNAL != null)
			{
				_SIGNALS.Instance.RECEIVED_STOP_DOWNLOAD_SIGNAL(stopOK,message,dlServerRecshowid);
			}
		}

		/*
		 * Gets called when a "RecevedGetScreenshot" message is received from the server.
		 */
		private void receivedGetScreenshot()
		{
			RalvavioDebug.Log(DownloaderServer.TAG + " receivedGetScreenshot()");

			bool screenshotExists = read_boolean();
			string message = read_qstring();
			string filename = string.Empty;
			byte[] image = null;
			string filepath = string.Empty;
			
			// The layout depends on the flag: when true, a file name and image bytes follow; when
			// false, a path string follows.
			if(screenshotExists)
			{
				filename = read_qstring();
				image = read_bytearray();
			}
			else
			{
				filepath = read_qstring();
			}

			if (_SIGNALS.Instance.RECEIVED_SCREENSHOT_SIGNAL != null)
			{
				_SIGNALS.Instance.RECEIVED_SCREENSHOT_SIGNAL(screenshotExists, message, filename, image, filepath);
			}
		}
		#endregion
	}
}
