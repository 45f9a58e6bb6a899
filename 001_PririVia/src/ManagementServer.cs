/*
 * Keeps one TLS connection to a management server and exchanges length-prefixed binary packets
 * over it, with integers big-endian and strings as UTF-16BE behind a byte-count prefix. Each
 * public send method takes writeLock and calls connectToServer. It then waits on connSetupLock
 * until the asynchronous connect and TLS handshake callbacks finish, serializes a request type and
 * its fields into the in-memory b_outputstream, and writes an 8-byte size followed by that buffer
 * to the TLS stream. Reception runs as a chain of BeginRead callbacks that collect bytes in
 * receptionBuffer, cut out one packet per 8-byte size header and hand it to executeCommand.
 * executeCommand decodes the 8-byte type, points b_inputstream past it and calls the matching
 * received method. That method pulls its fields in wire order through the read_ helpers and
 * invokes the matching delegate on _SIGNALS.Instance when one is attached.
 */
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Text; 
using System.Threading; 
using System.Collections;
using PririVia.Debugging;
using System.Globalization;

namespace PririVia
{
	public class ManagementServer
	{
		/// <summary>
		/// Prefix for every RalvavioDebug.Log line of this class; it is static because the static
		/// doValidateServerCertificate logs with it too.
		/// </summary>
		static string TAG = "PririVia/ManagementServer";
		private string hostName;
		private int port;
		/// <summary>
		/// Null until the first connectToServer. The receive callbacks set it back to null when a
		/// read ends with zero bytes or throws. Every send method checks it for null and Connected
		/// before writing, so after a lost connection the next send builds a new TcpClient.
		/// </summary>
		private TcpClient tcpClient = null;

		/// <summary>
		/// Starts one day in the past, so before any ping or failed connect getLastCheck reports an
		/// instant a day old; sendPingTest and a failed connectToServer set it to the current time.
		/// </summary>
		private DateTime lastCheck = DateTime.Now.AddDays(-1);
		/// <summary>
		/// Assigned in onBeginAuthenticateAsClient once the handshake has completed;
		/// startNextCommand reads from it, and the send methods reach it through bufferedStream.
		/// </summary>
		private SslStream sslStream;
		/// <summary>
		/// Body length decoded from the most recent 8-byte header by startNextCommand. It is kept
		/// in a field because waitForMoreInput runs in a later callback and needs it to know when
		/// the body is complete.
		/// </summary>
		private int blockSize;

		//Streams for Decoding the on Bytearray based communication over
		//SSL Connections

		//Input Raw Data Stream (Tcp Header)
		private MemoryStream b_inputstream;
		//Will contain the complete buffer-received by TCP until a complete packet is in
		private MemoryStream receptionBuffer;
		//Will contain the single Command-Buffers
		private byte[] commandInputBuffer;
		//BufferedStream for doStuff Commands
		private BufferedStream bufferedStream;

		//Streams for Encoding the command bytearray based communication  over
		//SSL Connections

		//Output Command Stream (Binary)
		private MemoryStream b_outputstream;
		//BufferedStream For WriteCommands with TCP Header data first
		private BufferedStream b_bufferedStream;

		//Lock for Command write- Semephore to send only one command at a time
		private Semaphore writeLock = new Semaphore(0, 1);

		//Lock for the connection setup- Semephore to only allow one connection setup at a time
		private Semaphore connSetupLock = new Semaphore(0, 1);

		//Buffer to receive first byte
		private byte[] buffer = new byte[2048]; 


		//Request types 
		enum RequestType {
			/// <summary>
			/// These numbers are the 8-byte type code at the start of each packet body in both
			/// directions; executeCommand matches replies against the same values the send methods
			/// used.
			/// </summary>
			Authentication =  0,
			CloseConnection = 1,
			PingTest  = 2,
			GetMsServers = 3,
			RegistrationUserData = 4,
			RegistrationPaymentData = 5,
			LocationCheck = 6,
			LocationUpdate = 7,
			EpgUpdate = 8,
			RequestRegistrationData = 9,
			TariffData = 10,
			CurrentTariffPacket = 11,
			CurrentTariffOptions = 12,
			RecordShow = 13,
			StopRecording = 14,
			GetShowData = 15,
			DeleteRecording = 16,
			PrepareDownload = 17,
			GetDeviceData = 18,
			GetDeviceCommands = 19,
			NewDeviceCommand = 20,
			DeleteDevice = 21,
			ResetUserPassword = 22,
			SaveStatistics = 23,
			ChannelPackages = 24
		};

		/// <summary>
		/// Writes the 8-byte big-endian packet length straight to bufferedStream, the buffer over
		/// the TLS stream. It must run after the body is complete in b_outputstream and before the
		/// body itself is copied out. The byte shifted out as number i from the low end goes to
		/// index 7-i, so a length of 300 (0x12C) becomes 00 00 00 00 00 00 01 2C.
		/// </summary>
		public void write_size_to_bufferedwriter(Int64 input) {
			//Flush first to make sure there is no unwrote data


			bufferedStream.Flush ();
			byte[] tempbuffer = new byte[8];

			for (int i = 0; i < 8 ; i++) {
				int temp = (int)(input >> (i*8)) & 0xFF;
				// In an unchecked context the byte cast keeps only the low eight bits, so 200
				// gives 200 - 256 = -56, stored as 0xC8, the same bits as 200 itself.
				if(temp < 128) 
				{
					tempbuffer[7-i] = (byte)(temp);
				} 
				else
				{
					tempbuffer[7-i] = (byte)(temp - 256);
				}
			}
			// Only the eight header bytes are written here; callers copy the body behind them and
			// flush bufferedStream after both.
			bufferedStream.Write(tempbuffer, 0, 8);
		}

		/// <summary>
		/// Same big-endian 8-byte encoding as write_size_to_bufferedwriter, but into
		/// b_bufferedStream over the in-memory b_outputstream. The send methods use it for the
		/// request type, so a GetMsServers body starts with 00 00 00 00 00 00 00 03.
		/// </summary>
		public void write_quint64(Int64 input) {
			//Flush first to make sure there is no unwrote data


			b_bufferedStream.Flush();
			byte[] tempbuffer = new byte[8];

			for (int i = 0; i < 8 ; i++) {
				int temp = (int)(input >> (i*8)) & 0xFF;
				if(temp < 128) 
				{
					tempbuffer[7-i] = (byte)(temp);
				} 
				else
				{
					tempbuffer[7-i] = (byte)(temp - 256);
				}
			}
			b_bufferedStream.Write(tempbuffer, 0, 8);
		}

		//Returns a quint64 from the current position of inputstream
		public long read_quint64() {
			// Reads eight bytes from b_inputstream and folds them most significant first,
			// multiplying the running value by 256 before each add: 00 00 00 00 00 00 01 2C gives
			// 1*256 + 44 = 300. If fewer than eight bytes remain, the trailing positions stay
			// zero.
			long temp = 0;
			byte[] tempbuffer = new byte[8];
			//Read endian type and convert back
			b_inputstream.Read (tempbuffer, 0, 8);
			for (int j = 0; j < 8; j++) {
				if (tempbuffer [j] < 0) 
				{
					temp = temp*256 + (tempbuffer [j] + 256);
				} 
				else 
				{
					temp = temp*256 + tempbuffer [j];
				}
			}
			return temp;
		}

		/// <summary>
		/// Four-byte big-endian form used for counts and for the length prefix of strings and byte
		/// arrays: a count of 5 becomes 00 00 00 05. A negative int writes its two's-complement
		/// bytes, so -1 becomes FF FF FF FF.
		/// </summary>
		public void write_quint32(int input) {
			//Flush first to make sure there is no unwrote data


			b_bufferedStream.Flush();
			byte[] tempbuffer = new byte[4];

			for (int i = 0; i < 4 ; i++) {
				int temp = (input >> (i*8)) & 0xFF;
				if(temp < 128) 
				{
					tempbuffer[3-i] = (byte)(temp);
				} 
				else
				{
					tempbuffer[3-i] = (byte)(temp - 256);
				}
			}
			b_bufferedStream.Write(tempbuffer, 0, 4);
		}

		//Returns a quint32 from the current position of inputstream
		public int read_quint32() {
			// Decodes four bytes most significant first. The running int wraps in unchecked
			// arithmetic, so FF FF FF FF steps through 255, 65535 and 16777215 to 4294967295,
			// which wraps to -1; read_qstring and read_bytearray check for that value. 00 00 00 06
			// gives 6.
			int temp = 0;
			byte[] tempbuffer = new byte[4];
			//Read endian type and convert back
			b_inputstream.Read (tempbuffer, 0, 4);
			for (int j = 0; j < 4; j++) {
				if (tempbuffer [j] < 0) 
				{
					temp = temp*256 + (tempbuffer [j] + 256);
				} 
				else 
				{
					temp = temp*256 + tempbuffer [j];
				}
			}
			return temp;
		}

		/// <summary>
		/// One byte per flag: 1 for true, 0 for false.
		/// </summary>
		public void write_boolean(bool value) {
			//Flush first to make sure there is no unwrote data


			b_bufferedStream.Flush();
			byte[] tempbuffer = new byte[1];
			if (value) {
				tempbuffer[0] = 1;
			} else {
				tempbuffer[0] = 0;
			}
			b_bufferedStream.Write(tempbuffer, 0, 1);
		}

		public bool read_boolean() {
			// Only the exact byte 1 means true. When b_inputstream is already at its end, Read
			// copies nothing and the preset 0 gives false, so a flag-driven while loop such as
			// receivedGetShowData's ends on a truncated packet.
			byte[] tempbuffer = new byte[4];
			tempbuffer [0] = 0;
			//Read endian type and convert back
			b_inputstream.Read (tempbuffer, 0, 1);
			return tempbuffer [0] == 1;
		}

		/// <summary>
		/// The prefix is the byte count, two bytes per UTF-16 char, which is what BigEndianUnicode
		/// produces: "abc" writes 00 00 00 06 and then 00 61 00 62 00 63. An empty string writes
		/// only the prefix 00 00 00 00. A null string throws at input.Length before anything is
		/// written.
		/// </summary>
		public void write_qstring(string input) {
			write_quint32 (input.Length*2);
			//Get unicode convert to bytearray



			byte[] strbuffer = System.Text.Encoding.BigEndianUnicode.GetBytes(input);

			//Flush first to make sure there is no unwrote data

			b_bufferedStream.Flush();
			// The prefix is already in the same buffer from write_quint32, so the text bytes
			// follow it directly.
			b_bufferedStream.Write(strbuffer, 0, strbuffer.Length);
		}

		//Returns a qstring from current Postion of inputstream
		public string read_qstring() {
			//String to return
			string currentString = string.Empty;


			//Length of string in bytes
			int currentStringLength = read_quint32();
			// A prefix of FF FF FF FF, read as -1, yields an empty string with no text bytes
			// consumed. A prefix of 0 also ends as an empty string, because decoding an empty
			// array returns one.
			if (currentStringLength == -1) {
				return currentString;
			}

			// The prefix counts bytes, not characters: 6 bytes decode to three characters. If
			// fewer bytes remain than announced, the rest of the array stays zero and decodes as
			// NUL characters.
			byte[] currentStringAsByteArray = new byte[currentStringLength];

			//Fill byte array with unparsed data
			b_inputstream.Read (currentStringAsByteArray, 0, currentStringLength);

			//Convert binary encoding back to string
			currentString = Encoding.BigEndianUnicode.GetString(currentStringAsByteArray);

			return currentString;
		}

		//Writes a bytearray into the current position of outputstream
		public void write_bytearray(byte[] input) {
			//4 byte int Size;
			write_quint32 (input.Length);

			//write unparsed byte data
			b_bufferedStream.Write(input, 0, input.Length);
		}

		//Returns a qstring as byte array from current Postion of inputstream
		public byte[] read_bytearray() {

			//Length of the byte array in bytes
			int singlelength = read_quint32();
			byte[] byte_array = null;
			// For 1964044336 and for -1 the result stays null and no body bytes are consumed, so a
			// caller such as receivedLocationUpdate can store null. Any other length reads that
			// many bytes. Unlike read_qstring, a zero length gives an empty array rather than a
			// special value.
			if (singlelength != 1964044336 && singlelength != -1) {
				byte_array = new byte[singlelength];  
				b_inputstream.Read (byte_array, 0, singlelength);
			}
			return byte_array;
		}


		/// <summary>
		/// No connection is opened here; the first send method does that through connectToServer.
		/// Both semaphores are created with count 0 and maximum 1, so each is released once here to
		/// open it. A Release beyond the maximum throws SemaphoreFullException, so each later
		/// WaitOne must be matched by exactly one Release.
		/// </summary>
		public ManagementServer (string hostName, int port) {

			// writeLock now has one token. Each send method holds it from connectToServer through
			// the reset of the output buffers, so two threads never interleave their fields in the
			// shared b_outputstream.
			writeLock.Release (1);
			// connSetupLock now has one token. connectToServer takes it right after BeginConnect,
			// and the callback that ends the setup returns it: onConnectedToServer on a failed
			// connect or an exception, onBeginAuthenticateAsClient after the handshake. A sender's
			// WaitOne and immediate Release therefore block until that return and then restore the
			// single token.
			connSetupLock.Release (1);
			this.hostName = hostName;
			this.port = port;
		}	

		public string getHostName() {
			return hostName; 
		}

		public int getPort() {
			return port; 
		}


		public DateTime getLastCheck() {
			return lastCheck; 
		}

		/// <summary>
		/// Returns a new stream holding everything after the first deleteHeadSize bytes, positioned
		/// at 0. The caller drops the old stream by reassigning receptionBuffer. With 20 buffered
		/// bytes and deleteHeadSize 8, the result holds bytes 8 to 19 as a 12-byte stream. Both
		/// callers check Length against the size before calling.
		/// </summary>
		private MemoryStream deleteFromMemoryStream(MemoryStream inputStream, int deleteHeadSize) {
			byte[] temparray = new byte[inputStream.Length - deleteHeadSize];
			// A SeekOrigin of 0 is Begin, so reading starts right after the removed head.
			inputStream.Seek (deleteHeadSize, 0);
			inputStream.Read (temparray, 0, (int)inputStream.Length-deleteHeadSize);
			MemoryStream toreturn = new MemoryStream (); 
			toreturn.Write (temparray, 0,  temparray.Length);
			// Rewinding lets the next extraction start at the first remaining byte; the read
			// callbacks seek to the end themselves before appending.
			toreturn.Seek (0, 0);
			return toreturn;
		}

		//----------------------------------------------------
		//Receiver Part-- Call Backs

		private void waitForMoreInput(IAsyncResult iAsyncResult) {

			//Retrieve socket.
			SslStream sslStream = iAsyncResult.AsyncState as SslStream; 
			// Runs as the BeginRead callback after a header has been decoded while its body is
			// still incomplete. Each read appends up to buffer.Length (2048) bytes to
			// receptionBuffer. Once blockSize bytes are present, the body is cut out and executed,
			// and startNextCommand handles bytes that already belong to the next packet or starts
			// the next read.
			try {
				//Check if enough bytes are in the memory stream
				int count = sslStream.EndRead(iAsyncResult);
				// A zero-byte read means the peer closed the stream. Dropping tcpClient makes the
				// next send reconnect, and because no further read is issued, reception stops
				// here.
				if (count <= 0) {
					tcpClient = null;
					return;
				}
				// Extraction leaves the position at the front, so the write must move to the end
				// to append rather than overwrite.
				receptionBuffer.Seek(receptionBuffer.Length,0);
				receptionBuffer.Write(buffer,0,count);

				// Example: with blockSize 100, a first read of 60 bytes waits for more. A second
				// read of 50 brings the buffer to 110; the first 100 bytes are executed, and the
				// 10 left over stay at the front for startNextCommand to read as the next header.
				if (receptionBuffer.Length >= blockSize)  { 
					byte[] tempbuffer = new byte[blockSize];

					receptionBuffer.Seek (0,0);
					receptionBuffer.Read (tempbuffer, 0, blockSize);
					receptionBuffer = deleteFromMemoryStream (receptionBuffer, blockSize);
					executeCommand(tempbuffer);
					startNextCommand();


				} else {

					//Wait for the next packet if there is not enough data
					sslStream.BeginRead(buffer, 0, buffer.Length, waitForMoreInput, sslStream);


				}

			} catch (Exception ) {

				// An exception from EndRead, or from executeCommand and the handler it calls, ends
				// the read chain the same way a closed stream does.
				tcpClient = null;

			}
		}

		/// <summary>
		/// BeginRead callback used while fewer than eight bytes, not yet a full header, are
		/// buffered. The new bytes are appended first. A single read of at least eight bytes hands
		/// control to startNextCommand, a shorter positive read issues another read into this same
		/// callback, and a zero count drops tcpClient and stops reading.
		/// </summary>
		private void waitForFirstInput(IAsyncResult iAsyncResult) {

			//Retrieve socket.
			SslStream sslStream = iAsyncResult.AsyncState as SslStream; 
			try {
				//Check if enough bytes are in the memory stream
				int count = sslStream.EndRead(iAsyncResult);
				receptionBuffer.Seek(receptionBuffer.Length,0);
				receptionBuffer.Write(buffer,0,count);

				if (count == -1) {
					tcpClient = null;
				}
				//Blocksize is only 8 bytes so this should be here. but just to be sure
				else if (count >= 8)
				{

					startNextCommand();
				} else if (count > 0){
					sslStream.BeginRead(buffer, 0, buffer.Length, waitForFirstInput, sslStream);
				} else {
					tcpClient = null;

				}
			} catch (Exception ) {

				tcpClient = null;

			}
		}

		/// <summary>
		/// Central step of the receive loop, called after the handshake and after each executed
		/// packet. With at least eight buffered bytes it consumes the size header into blockSize.
		/// If the body is already buffered, it executes it and calls itself again, so several
		/// packets that arrived in one read are handled in order before any new read. Otherwise it
		/// leaves a read pending with waitForMoreInput, or with waitForFirstInput when not even a
		/// header is present.
		/// </summary>
		private void startNextCommand() {
			//Check in buffers for new data

			//Are 8 Bytes readable?

			if(receptionBuffer.Length >= 8) {

				byte[] tempblocksizebuffer = new byte[8];
				receptionBuffer.Seek (0,0);
				receptionBuffer.Read (tempblocksizebuffer, 0, 8);

				// The header is removed before the body length is compared, so
				// receptionBuffer.Length below counts only body bytes.
				receptionBuffer = deleteFromMemoryStream(receptionBuffer, 8);
				//decode Blocksize
				blockSize = 0;
				//Skip Msb, never used (signed int64)
				for(int i = 7; i >= 0;i--)  {
					// Index 0 carries weight 2^56 and index 7 weight 1, so the header is
					// big-endian: 00 00 00 00 00 00 00 2A gives blockSize 42, and 00 00 00 00 00
					// 00 01 2C gives 256 + 44 = 300.
					blockSize += (int)Math.Pow(2,i*8) * tempblocksizebuffer[7-i];
				}

				//If the size of the input data are enough just read it out nowe
				if(receptionBuffer.Length >= blockSize) {
					byte[] tempbuffer = new byte[blockSize];

					receptionBuffer.Seek (0,0);
					receptionBuffer.Read (tempbuffer, 0,blockSize);

					receptionBuffer = deleteFromMemoryStream(receptionBuffer, blockSize);
					executeCommand(tempbuffer);
					startNextCommand();
				} 
				else
				{
					// The body is incomplete: blockSize stays decoded, and waitForMoreInput
					// finishes this packet when enough bytes arrive.
					sslStream.BeginRead(buffer, 0, buffer.Length, waitForMoreInput, sslStream);

				}
			} else {
				// Not even a header is buffered, so the next read goes to the callback that waits
				// for one.
				sslStream.BeginRead(buffer, 0, buffer.Length, waitForFirstInput, sslStream);
			}
		}

		//Function tocall when the last command has been transfered completely
		private void executeCommand(byte[] inputBuffer) {
			//The Response type in Int
			int responseType = 0;
			// Each packet gets its own b_inputstream, replacing the previous one, so the read_
			// helpers used by the handler see only this packet's bytes.
			b_inputstream = new MemoryStream ();

			b_inputstream.Write (inputBuffer, 0, inputBuffer.Length); 
			// The first eight bytes are the type decoded below; starting at 8 makes the handler's
			// first read_ call land on its first field.
			b_inputstream.Position = 8;    
			//Skip Msb, never used (signed int64)
			for(int i = 7; i > -1 ;i--)  {
				// Same big-endian decoding as the size header: a block starting 00 00 00 00 00 00
				// 00 02 goes to receivedPingTest.
				responseType += (int)Math.Pow(2,i*8) * inputBuffer[7 - i];
			}
			// Replies reuse the RequestType numbers, so each case pairs with the send method that
			// wrote the same value. The handlers run inside the read or handshake callback, within
			// that callback's try block.
			switch(responseType) {
			case (int)RequestType.Authentication:
				receivedAuthentication();
				break;
			case (int)RequestType.CloseConnection:
				receivedCloseConnection();
				break;
			case (int)RequestType.PingTest:
				receivedPingTest();
				break;
			case (int)RequestType.GetMsServers:
				receivedGetMsServers();
				break;
			case (int)RequestType.RegistrationUserData:
				receivedRegistrationUserData();
				break;
			case (int)RequestType.RegistrationPaymentData:
				receivedRegistrationPaymentData();
				break;
			case (int)RequestType.LocationCheck:
				receivedLocationCheck();
				break;
			case (int)RequestType.LocationUpdate:
				receivedLocationUpdate();
				break;
			case (int)RequestType.EpgUpdate:
				receivedEpgUpdate();
				break;
			case (int)RequestType.RequestRegistrationData:
				receivedRegistrationDataUpdate();
				break;
			case (int)RequestType.TariffData:
				receivedTariffData();
				break;
			case (int)RequestType.CurrentTariffPacket:
				receivedTariffPacketSavedACK();
				break;
			case (int)RequestType.CurrentTariffOptions:
				receivedTariffOptionsSavedACK();
				break;
			case (int)RequestType.RecordShow:
				receivedRecordShow();
				break;
			case (int)RequestType.StopRecording:
				receivedStopRecording();
				break;
			case (int)RequestType.GetShowData:
				receivedGetShowData();
				break;
			case (int) RequestType.DeleteRecording:
				receivedDeleteRecording();
				break;
			case (int) RequestType.PrepareDownload:
				receivedPrepareDownload();
				break;
			case (int) RequestType.GetDeviceData:
				receivedGetDeviceData();
				break;
			case (int) RequestType.GetDeviceCommands:
				receivedGetDeviceCommands();
				break;
			case (int) RequestType.NewDeviceCommand:
				receivedNewDeviceCommand();
				break;
			case (int) RequestType.DeleteDevice:
				receivedDeleteDevice();
				break;
			case (int) RequestType.ResetUserPassword:
				receivedResetUserPassword();
				break;
			case (int) RequestType.SaveStatistics:
				receivedSaveStatistics();
				break;
			case (int) RequestType.ChannelPackages:
				receivedChannelPackages();
				break;
			default:
				// An unknown type is only logged. Its block was already removed from
				// receptionBuffer, so the next header is still found at the front.
				RalvavioDebug.Log (TAG + " unknown answerType: " + responseType);
				break;
			}
		}

		//Internal function to be called when client received response
		private void onBeginAuthenticateAsClient(IAsyncResult result) {
			RalvavioDebug.Log (TAG + " onAuthenticateAsClient " + result);

			// This assigns the field, not a local, so the handshake's stream becomes the
			// connection that all later sends and reads use. It is cleared first so the catch
			// below can tell whether a stream was obtained.
			sslStream = null;
			try {
				sslStream = result.AsyncState as SslStream;
				// EndAuthenticateAsClient rethrows any handshake failure, including a certificate
				// rejected by doValidateServerCertificate, which sends control to the catch.
				sslStream.EndAuthenticateAsClient (result);

				// bufferedStream carries outgoing packets onto the TLS stream. The output buffers
				// start empty for the new connection, so no bytes from an earlier one are sent.
				bufferedStream = new BufferedStream (sslStream);
				b_outputstream = new MemoryStream ();
				b_bufferedStream = new BufferedStream (b_outputstream);


				//If there is total silence from the other side for 2 seconds --close connection
				sslStream.ReadTimeout = 2000;

				//Initialize buffer
				receptionBuffer = new MemoryStream ();

				//Activate input Buffer
				startNextCommand ();
				// Released only after the first read is pending, so a sender waiting on
				// connSetupLock writes its request when its reply can already be received.
				connSetupLock.Release ();
			} catch (Exception e) {
				RalvavioDebug.Log (TAG + " connectionCallback exception reached " + e.Message + e.HelpLink);
				// The half-built stream is disposed, and when a stream exists the setup token goes
				// back, so waiting senders continue and find no usable connection.
				if (sslStream != null) {
					sslStream.Dispose();
					sslStream = null;
					connSetupLock.Release ();
				}
			}
		}
		/// <summary>
		/// Passed to the SslStream in onConnectedToServer. It accepts the server certificate only
		/// when the platform reports no SslPolicyErrors, so a name mismatch, an unavailable
		/// certificate or a chain error fails the handshake.
		/// </summary>
		public static bool doValidateServerCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
			System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors ) {

			RalvavioDebug.Log(TAG + " doValidateServerCertificate ");

			if (sslPolicyErrors == SslPolicyErrors.None) {
				return true;
			}

			RalvavioDebug.Log(TAG + " certificate validation failed: " + sslPolicyErrors);
			return false;
		}

		//Internal function to be called when client received response
		private void onConnectedToServer(IAsyncResult iAsyncResult) {

			RalvavioDebug.Log (TAG + " onConnectedToServer() ");
			if (iAsyncResult != null) {

				RalvavioDebug.Log(TAG + " onConnectedToServer 0.1 ");
				RalvavioDebug.Log (TAG + " async result onConnected() " + iAsyncResult.AsyncState);
				RalvavioDebug.Log(TAG + " onConnectedToServer 0.2 ");
			} else {
				RalvavioDebug.Log(TAG + " onConnectedToServer 0.3 ");
				RalvavioDebug.Log ("null");
			}

			// Local, unlike the field of the same name; the stream becomes the shared connection
			// only once onBeginAuthenticateAsClient assigns the field.
			SslStream sslStream = null; 


			try {


				RalvavioDebug.Log(TAG + " onConnectedToServer 1 ");
				// The BeginConnect callback runs on success and on failure alike, so Connected
				// decides which path follows.
				if (tcpClient != null && tcpClient.Connected) {
					RalvavioDebug.Log(TAG + " onConnectedToServer 2 ");
					// The false argument means disposing this SslStream also closes the network
					// stream under it.
					sslStream = new SslStream (tcpClient.GetStream (), false, new RemoteCertificateValidationCallback (doValidateServerCertificate));

					RalvavioDebug.Log(TAG + " onConnectedToServer 3 ");
					// hostName is the name the server certificate must match. No client
					// certificates are offered, only TLS 1.2 and 1.3 are allowed, and revocation
					// is not checked. The stream is passed as state so the next callback can
					// recover it.
					sslStream.BeginAuthenticateAsClient(hostName, null, System.Security.Authentication.SslProtocols.Tls12 | System.Security.Authentication.SslProtocols.Tls13, false, onBeginAuthenticateAsClient, sslStream);

				} else {
					RalvavioDebug.Log (TAG + " onConnectedToServer 4 ");
					// A failed connect ends the setup here: the token goes back, and listeners are
					// told the server is offline, with the current time and an empty version.
					connSetupLock.Release ();

					if (_SIGNALS.Instance.MANAGEMENT_SERVER_IS_ONLINE != null) {
						_SIGNALS.Instance.MANAGEMENT_SERVER_IS_ONLINE (false, System.DateTime.Now, string.Empty);
					}

				}
			} catch (Exception e) {
				RalvavioDebug.Log (TAG + " exception in onConnected() " + e.Message);

				if (sslStream != null) {
					sslStream.Dispose ();
					sslStream = null;
				}
				// Returning the token on an exception keeps senders from waiting on a handshake
				// that never started.
				connSetupLock.Release ();

			}
		}

		/// <summary>
		/// Starts a connection only when there is none or when forceConnect is set, and reuses an
		/// existing TcpClient object. It waits for the TCP connect but not for the TLS handshake;
		/// callers wait for that on connSetupLock.
		/// </summary>
		public void connectToServer(bool forceConnect = false) {

			RalvavioDebug.Log (TAG + " connectToServer() " + hostName + " " + port);
			if (tcpClient == null) {
				RalvavioDebug.Log (TAG + " tcpClient is null");
			} else {
				RalvavioDebug.Log (TAG + " tcpClient.Connected: " + tcpClient.Connected);
			}
			//Only open Connection if there is no connection already - or if we force Connection (for example at authentication)
			if (tcpClient == null || tcpClient.Connected == false || forceConnect == true) {

				RalvavioDebug.Log (TAG + " connectToServer() 1");
				if (tcpClient == null) {
					tcpClient = new TcpClient ();
				}

				RalvavioDebug.Log (TAG + " connectToServer() 2");
				//Give server only 1 second to do something
				tcpClient.SendTimeout = 1000;
				tcpClient.ReceiveTimeout = 1000;

				RalvavioDebug.Log (TAG + " connectToServer() 3");
				try {
					IAsyncResult result = tcpClient.BeginConnect (hostName, port, onConnectedToServer, null);
					RalvavioDebug.Log (TAG + " connectToServer() 4");

					//Wait for the async connect to complete
					connSetupLock.WaitOne ();
					// Takes the setup token, which is normally free outside a setup, and then
					// waits at most one second for the TCP connect. The wait's result is not used;
					// the Connected test below decides.
					result.AsyncWaitHandle.WaitOne (TimeSpan.FromSeconds (1));
				} catch (Exception e) {
					RalvavioDebug.Log (TAG + " tcpClient.BeginConnect threw exception: " + e.Message);
				}
				// At this point only the TCP state is known, and a handshake may still be running.
				// On failure the check time is stored and an offline signal goes out; the caller
				// then sees tcpClient not connected and writes nothing.
				if (tcpClient.Connected == false) {
					//Ok we can't connect. timeout.
					RalvavioDebug.Log (TAG + " Timeout when trying to connect to server!");

					RalvavioDebug.Log (TAG + " Send Signal isOnline false");
					//Save Time of last check
					lastCheck = System.DateTime.Now;
					if (_SIGNALS.Instance.MANAGEMENT_SERVER_IS_ONLINE != null) {
						_SIGNALS.Instance.MANAGEMENT_SERVER_IS_ONLINE (false, System.DateTime.Now, string.Empty);
					}

					RalvavioDebug.Log (TAG + " return from method connectToServer()");
					return;
				}
			}
		}

		/// <summary>
		/// Sends the authentication.
		/// </summary>
		public void sendAuthentication(string Loginname, string Password, bool forceConnect=false) {

			RalvavioDebug.Log (TAG + " sendAuthentication()");
			// Held until the finally block, so connecting, serializing and sending form one unit
			// across threads.
			writeLock.WaitOne ();
			try {

			connectToServer (forceConnect);
			// Blocks until the connect or handshake callback returns the setup token, then gives
			// it straight back; when no setup was started, this passes at once.
			connSetupLock.WaitOne ();
			connSetupLock.Release ();

			//Check again for connection
			if (tcpClient != null && tcpClient.Connected) {

				RalvavioDebug.Log (TAG + " b_bufferedStream.Length: " + b_bufferedStream.Length);
				//Answertype Authentication (enum with Value 0)
				write_quint64 ((int)RequestType.Authentication);

				//Username
				write_qstring (Loginname);

				//Password
				write_qstring (Password);

				//Write Packet Size first
				b_bufferedStream.Flush();
				// For login "ab" and password "xyz" the body is 8 type bytes + 4 + 4 + 4 + 6 = 26,
				// so the header written here holds 26.
				write_size_to_bufferedwriter(b_bufferedStream.Length);

				// GetBuffer returns the MemoryStream's whole internal array, which can be longer
				// than the data, so the count limits it to the bytes actually written.
				bufferedStream.Write (b_outputstream.GetBuffer(), 0, (int)b_bufferedStream.Length);

				// The header and body are on the network at the latest after this flush.
				bufferedStream.Flush();
				//reset output buffer
				b_outputstream = new MemoryStream ();
				// Fresh buffers for the next request; keeping the old stream would send this
				// packet's bytes again ahead of the next one.
				b_bufferedStream = new BufferedStream (b_outputstream);


			}
			} finally {
				writeLock.Release (1);
			}
		}

		/// <summary>
		/// Sends the string from ZenlaraInterface.GetOSVersion after the PingTest type;
		/// receivedPingTest handles the reply and signals online with the server's time.
		/// </summary>
		public void sendPingTest() {

			RalvavioDebug.Log (TAG + " sendPingTest()");
			writeLock.WaitOne ();
			try {
			RalvavioDebug.Log (TAG + " call connectToServer()");
			connectToServer ();
			connSetupLock.WaitOne ();
			connSetupLock.Release ();

			string currentVersion = ZenlaraInterface.GetOSVersion();

			//Check Time of last ping - reset timer - and send callback to calling object
			lastCheck = System.DateTime.Now;

			//Check again for connection
			if (tcpClient != null && tcpClient.Connected) {
				//Answertype PingTest (enum with Value 2)
				write_quint64 ((int)RequestType.PingTest);
				// lastCheck was set above before the connection test, so each ping attempt that
				// gets that far counts as a check, sent or not.
				write_qstring (currentVersion);
				b_bufferedStream.Flush();
				write_size_to_bufferedwriter(b_bufferedStream.Length);
				bufferedStream.Write (b_outputstream.GetBuffer(), 0, (int)b_bufferedStream.Length);
				bufferedStream.Flush();
				//reset output buffer
				b_outputstream = new MemoryStream ();
				b_bufferedStream = new BufferedStream (b_outputstream);
			}

			} finally {
				writeLock.Release (1);
			}
		}


		/// <summary>
		/// The smallest request: the body is only the eight type bytes, so the wire carries 00 00
		/// 00 00 00 00 00 08 followed by 00 00 00 00 00 00 00 03.
		/// </summary>
		public void sendGetMsServers() {

			RalvavioDebug.Log (TAG + " sendGetMsServers()");
			writeLock.WaitOne ();
			try {
			connectToServer ();
			connSetupLock.WaitOne ();
			connSetupLock.Release ();

			//Check again for connection
			if (tcpClient != null && tcpClient.Connected) {
				//Answertype GetMsServers (enum with Value 3)
				write_quint64 ((int)RequestType.GetMsServers);
				b_bufferedStream.Flush();
				write_size_to_bufferedwriter(b_bufferedStream.Length);
				bufferedStream.Write (b_outputstream.GetBuffer(), 0, (int)b_bufferedStream.Length);
				bufferedStream.Flush();
				//reset output buffer
				b_outputstream = new MemoryStream ();
				b_bufferedStream = new BufferedStream (b_outputstream);
			}


			} finally {
				writeLock.Release (1);
			}
		}

		/// <summary>
		/// Body: type 4, a four-byte pair count, each key and value as strings, then login and
		/// password. SortedList keeps its keys sorted, so the pairs go out in key order, not
		/// insertion order.
		/// </summary>
		public void sendRegistrationUserDataUpdate(SortedList outputDataMap, string Loginname, string Password)	{
			//RegistrationUserData response will send "RegistrationUserData with key valuepairs and login data e.g. password etc for
			//authorisation

			RalvavioDebug.Log (TAG + " sendRegistrationUserDataUpdate()");
			writeLock.WaitOne ();
			try {
			connectToServer ();
			connSetupLock.WaitOne ();
			connSetupLock.Release ();

			//Check again for connection
			if (tcpClient != null && tcpClient.Connected) {
				//Answertype  (enum with Value 4)
				write_quint64 ((int)RequestType.RegistrationUserData);
				//Data Map
				write_quint32 (outputDataMap.Count);
				for (int i = 0; i < outputDataMap.Count; i++) {
					write_qstring (outputDataMap.GetKey (i).ToString ());
					// ToString on a null value throws NullReferenceException; the finally block
					// still releases writeLock.
					write_qstring (outputDataMap.GetByIndex (i).ToString ());
				}
				//Write Loginname and password for verification
				write_qstring (Loginname);
				write_qstring (Password);

				//Write Packet Size first
				b_bufferedStream.Flush();
				write_size_to_bufferedwriter(b_bufferedStream.Length);
				bufferedStream.Write (b_outputstream.GetBuffer(), 0, (int)b_bufferedStream.Length);
				bufferedStream.Flush();
				//reset output buffer
				b_outputstream = new MemoryStream ();
				b_bufferedStream = new BufferedStream (b_outputstream);
			}

			} finally {
				writeLock.Release (1);
			}
		}

		/// <summary>
		/// Same layout as the user-data request but with type 5; receivedRegistrationPaymentData
		/// handles the reply.
		/// </summary>
		public void sendRegistrationPaymentDataUpdate(SortedList outputDataMap, string Loginname, string Password) {
			//RegistrationPaymentData response will send "RegistrationPaymentData with key valuepairs and login data e.g. password etc for
			//authorisation

			RalvavioDebug.Log (TAG + " sendRegistrationPaymentDataUpdate()");
			writeLock.WaitOne ();
			try {
			connectToServer ();
			connSetupLock.WaitOne ();
			connSetupLock.Release ();

			if (tcpClient != null && tcpClient.Connected) {
				//Answertype  (enum with Value 5)
				write_quint64 ((int)RequestType.RegistrationPaymentData);
				//Data Map
				write_quint32 (outputDataMap.Count);
				for (int i = 0; i < outputDataMap.Count; i++) {
					write_qstring (outputDataMap.GetKey (i).ToString ());
					write_qstring (outputDataMap.GetByIndex (i).ToString ());
				}
				//Write Loginname and password for verification
				write_qstring (Loginname);
				write_qstring (Password);

				//Write Packet Size first
				b_bufferedStream.Flush();
				write_size_to_bufferedwriter(b_bufferedStream.Length);
				bufferedStream.Write (b_outputstream.GetBuffer(), 0, (int)b_bufferedStream.Length);
				bufferedStream.Flush();
				//reset output buffer
				b_outputstream = new MemoryStream ();
				b_bufferedStream = new BufferedStream (b_outputstream);
			}

			} finally {
				writeLock.Release (1);
			}
		}

		/// <summary>
		/// Only the type 6 is sent; receivedLocationCheck parses the reply.
		/// </summary>
		public void sendLocationCheck(){
			RalvavioDebug.Log (TAG + " sendLocationCheck()");
			writeLock.WaitOne ();
			try {
			connectToServer ();
			connSetupLock.WaitOne ();
			connSetupLock.Release ();

			//Check again for connection
			if (tcpClient != null && tcpClient.Connected) {
				//Answertype LocationCheck (enum with Value 6)
				write_quint64 ((int)RequestType.LocationCheck);
				b_bufferedStream.Flush();
				write_size_to_bufferedwriter(b_bufferedStream.Length);
				bufferedStream.Write (b_outputstream.GetBuffer(), 0, (int)b_bufferedStream.Length);
				bufferedStream.Flush();
				//reset output buffer
				b_outputstream = new MemoryStream ();
				b_bufferedStream = new BufferedStream (b_outputstream);
			}

			} finally {
				writeLock.Release (1);
			}
		}

		/// <summary>
		/// objectid "ab" gives a 16-byte body: 8 type bytes, the prefix 00 00 00 04 and four text
		/// bytes. The reply handled by receivedLocationUpdate carries an objectid, and "0" there
		/// selects the global channel layout.
		/// </summary>
		public void sendLocationUpdate(string objectid){
			RalvavioDebug.Log (TAG + " LocationUpdate()");
			writeLock.WaitOne ();
			try {
			connectToServer ();
			connSetupLock.WaitOne ();
			connSetupLock.Release ();

			//Check again for connection
			if (tcpClient != null && tcpClient.Connected) {
				//Answertype LocationUpdate (enum with Value 7)
				write_quint64 ((int)RequestType.LocationUpdate);
				write_qstring (objectid);
				b_bufferedStream.Flush();
				write_size_to_bufferedwriter(b_bufferedStream.Length);
				bufferedStream.Write (b_outputstream.GetBuffer(), 0, (int)b_bufferedStream.Length);
				bufferedStream.Flush();
				//reset output buffer
				b_outputstream = new MemoryStream ();
				b_bufferedStream = new BufferedStream (b_outputstream);
			}

			} finally {
				writeLock.Release (1);
			}
		}

		/// <summary>
		/// minIndex goes out as a string; the reply, handled by receivedEpgUpdate, carries at most
		/// one show.
		/// </summary>
		public void sendEpgUpdate(string minIndex){
			RalvavioDebug.Log (TAG + " sendEpgUpdate()");
			writeLock.WaitOne ();
			try {
			connectToServer ();
			RalvavioDebug.Log (TAG + " sendEpgUpdate() 1");
			connSetupLock.WaitOne ();
			connSetupLock.Release ();
			RalvavioDebug.Log (TAG + " sendEpgUpdate() 2");
			//Check again for connection
			if (tcpClient != null && tcpClient.Connected) {
				//Answertype EpgUpdate (enum with Value 8)
				write_quint64 ((int)RequestType.EpgUpdate);
				write_qstring (minIndex);
				b_bufferedStream.Flush();
				write_size_to_bufferedwriter(b_bufferedStream.Length);
				bufferedStream.Write (b_outputstream.GetBuffer(), 0, (int)b_bufferedStream.Length);
				bufferedStream.Flush();
				//reset output buffer
				b_outputstream = new MemoryStream ();
				b_bufferedStream = new BufferedStream (b_outputstream);

				RalvavioDebug.Log (TAG + " sendEpgUpdate() 3");
			}
			RalvavioDebug.Log (TAG + " sendEpgUpdate() 4");
			} finally {
				writeLock.Release (1);
			}
			RalvavioDebug.Log (TAG + " sendEpgUpdate() 5");
		}

		/// <summary>
		/// Only type 9 is sent; the reply arrives with the same type and goes to
		/// receivedRegistrationDataUpdate.
		/// </summary>
		public void sendRegistrationDataUpdate(){
			RalvavioDebug.Log (TAG + " sendRegistrationDataUpdate()");
			writeLock.WaitOne ();
			try {
			connectToServer ();
			connSetupLock.WaitOne ();
			connSetupLock.Release ();

			if (tcpClient != null && tcpClient.Connected) {
				//Answertype RequestRegistrationData (enum with Value 9)
				write_quint64 ((int)RequestType.RequestRegistrationData);
				b_bufferedStream.Flush();
				write_size_to_bufferedwriter(b_bufferedStream.Length);
				bufferedStream.Write (b_outputstream.GetBuffer(), 0, (int)b_bufferedStream.Length);
				bufferedStream.Flush();
				//reset output buffer
				b_outputstream = new MemoryStream ();
				b_bufferedStream = new BufferedStream (b_outputstream);
			}
			} finally {
				writeLock.Release (1);
			}
		}

		/// <summary>
		/// Type 11, the pair count, the pairs in key order, then credentials;
		/// receivedTariffPacketSavedACK handles the reply.
		/// </summary>
		public void sendCurrentTariffPacket(SortedList currentTariffPacket, string Loginname, string Password){
			RalvavioDebug.Log (TAG + " sendCurrentTariffPacket()");
			writeLock.WaitOne ();
			try {
			connectToServer ();
			connSetupLock.WaitOne ();
			connSetupLock.Release ();

			if (tcpClient != null && tcpClient.Connected) {
				//Answertype CurrentTariffPacket (enum with Value 11)
				write_quint64 ((int)RequestType.CurrentTariffPacket);
				write_quint32 (currentTariffPacket.Count);
				for (int i = 0; i < currentTariffPacket.Count; i++) {
					write_qstring (currentTariffPacket.GetKey (i).ToString());
					write_qstring (currentTariffPacket.GetByIndex (i).ToString ());
				}
				write_qstring (Loginname);
				write_qstring (Password);
				
				b_bufferedStream.Flush();
				write_size_to_bufferedwriter(b_bufferedStream.Length);
				bufferedStream.Write (b_outputstream.GetBuffer(), 0, (int)b_bufferedStream.Length);
				bufferedStream.Flush();
				//reset output buffer
				b_outputstream = new MemoryStream ();
				b_bufferedStream = new BufferedStream (b_outputstream);
			}

			} finally {
				writeLock.Release (1);
			}

		}

		/// <summary>
		/// Each value of currentTariffOptions must itself be a SortedList, or the cast throws
		/// InvalidCastException. Only the inner maps are sent, each with its own count and pairs,
		/// and the outer keys are left out. Two options with 3 and 1 pairs give the count 2, then 3
		/// and three pairs, then 1 and one pair.
		/// </summary>
		public void sendCurrentTariffOptions(SortedList currentTariffOptions, string Loginname, string Password){
			RalvavioDebug.Log (TAG + " sendCurrentTariffOptions()");
			writeLock.WaitOne ();
			try {
			connectToServer ();
			SortedList tarifOption;
			connSetupLock.WaitOne ();
			connSetupLock.Release ();

			if (tcpClient != null && tcpClient.Connected) {
				//Answertype CurrentTariffOptions (enum with Value 12)
				write_quint64 ((int)RequestType.CurrentTariffOptions);
				write_quint32 (currentTariffOptions.Count);
				for (int i = 0; i < currentTariffOptions.Count; i++) {
					tarifOption = (SortedList)currentTariffOptions.GetByIndex (i);
					write_quint32 (tarifOption.Count);
					for (int j = 0; j < tarifOption.Count; j++) {
						write_qstring (tarifOption.GetKey (j).ToString());
						write_qstring (tarifOption.GetByIndex (j).ToString ());
					}
				}
				write_qstring (Loginname);
				write_qstring (Password);

				b_bufferedStream.Flush();
				write_size_to_bufferedwriter(b_bufferedStream.Length);
				bufferedStream.Write (b_outputstream.GetBuffer(), 0, (int)b_bufferedStream.Length);
				bufferedStream.Flush();
				//reset output buffer
				b_outputstream = new MemoryStream ();
				b_bufferedStream = new BufferedStream (b_outputstream);
			}
			} finally {
				writeLock.Release (1);
			}
		}

		/// <summary>
		/// Credentials come right after the type, before the show fields. Each of the nine keys
		/// must be present: IndexOfKey returns -1 for a missing key, and GetByIndex(-1) throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public void sendRecordShow(SortedList recordShow, string Loginname, string Password){
			RalvavioDebug.Log (TAG + " sendRecordShow()");
			writeLock.WaitOne ();
			try {
			connectToServer ();
			connSetupLock.WaitOne ();
			connSetupLock.Release ();

			if (tcpClient != null && tcpClient.Connected) {

				write_quint64 ((int)RequestType.RecordShow);
				write_qstring (Loginname);
				write_qstring (Password);
				write_qstring (recordShow.GetByIndex(recordShow.IndexOfKey("showId")).ToString() );
				write_qstring (recordShow.GetByIndex(recordShow.IndexOfKey("channelId")).ToString());
				write_qstring (recordShow.GetByIndex(recordShow.IndexOfKey("startdate")).ToString());
				write_qstring (recordShow.GetByIndex(recordShow.IndexOfKey("enddate")).ToString());
				write_qstring (recordShow.GetByIndex(recordShow.IndexOfKey("title")).ToString() );
				write_qstring (recordShow.GetByIndex(recordShow.IndexOfKey("subtitle")).ToString());
				write_qstring (recordShow.GetByIndex(recordShow.IndexOfKey("content")).ToString() );
				write_qstring (recordShow.GetByIndex(recordShow.IndexOfKey("leadtime")).ToString());
				write_qstring (recordShow.GetByIndex(recordShow.IndexOfKey("trailtime")).ToString() );

				b_bufferedStream.Flush();
				write_size_to_bufferedwriter(b_bufferedStream.Length);
				bufferedStream.Write (b_outputstream.GetBuffer(), 0, (int)b_bufferedStream.Length);
				bufferedStream.Flush();
				//reset output buffer
				b_outputstream = new MemoryStream ();
				b_bufferedStream = new BufferedStream (b_outputstream);
			}
			} finally {
				writeLock.Release (1);
			}
		}

		/// <summary>
		/// Type 14, credentials, then the recording id; receivedStopRecording handles the reply.
		/// </summary>
		public void sendStopRecording(string Loginname, string Password, string recshowid){
			RalvavioDebug.Log (TAG + " sendStopRecording()");
			writeLock.WaitOne ();
			try {
			connectToServer ();
			connSetupLock.WaitOne ();
			connSetupLock.Release ();

			if (tcpClient != null && tcpClient.Connected) {
				//Answertype StopRecording (enum with Value 14)
				write_quint64 ((int)RequestType.StopRecording);
				write_qstring (Loginname);
				write_qstring (Password);
				write_qstring (recshowid);

				b_bufferedStream.Flush();
				write_size_to_bufferedwriter(b_bufferedStream.Length);
				bufferedStream.Write (b_outputstream.GetBuffer(), 0, (int)b_bufferedStream.Length);
				bufferedStream.Flush();
				//reset output buffer
				b_outputstream = new MemoryStream ();
				b_bufferedStream = new BufferedStream (b_outputstream);
			}
			} finally {
				writeLock.Release (1);
			}
		}

		/// <summary>
		/// Type 15 plus credentials; receivedGetShowData answers with a list that spreads over many
		/// signals.
		/// </summary>
		public void sendTGetShowData(string Loginname, string Password){
			RalvavioDebug.Log (TAG + " sendGetShowData()");
			writeLock.WaitOne ();
			try {
			connectToServer ();
			connSetupLock.WaitOne ();
			connSetupLock.Release ();

			if (tcpClient != null && tcpClient.Connected) {
				//Answertype GetShowData (enum with Value 15)
				write_quint64 ((int)RequestType.GetShowData);
				write_qstring (Loginname);
				write_qstring (Password);

				b_bufferedStream.Flush();
				write_size_to_bufferedwriter(b_bufferedStream.Length);
				bufferedStream.Write (b_outputstream.GetBuffer(), 0, (int)b_bufferedStream.Length);
				bufferedStream.Flush();
				//reset output buffer
				b_outputstream = new MemoryStream ();
				b_bufferedStream = new BufferedStream (b_outputstream);
			}
			} finally {
				writeLock.Release (1);
			}
		}

		/// <summary>
		/// Type 16, credentials and the recording id; receivedDeleteRecording handles the reply.
		/// </summary>
		public void sendDeleteRecording(string Loginname, string Password, string recshowid){
			RalvavioDebug.Log (TAG + " sendDeleteRecording()");
			writeLock.WaitOne ();
			try {
			connectToServer ();
			connSetupLock.WaitOne ();
			connSetupLock.Release ();
			if (tcpClient != null && tcpClient.Connected) {
				//Answertype DeleteRecording (enum with Value 16)
				write_quint64 ((int)RequestType.DeleteRecording);
				write_qstring (Loginname);
				write_qstring (Password);
				write_qstring (recshowid);

				b_bufferedStream.Flush();
				write_size_to_bufferedwriter(b_bufferedStream.Length);
				bufferedStream.Write (b_outputstream.GetBuffer(), 0, (int)b_bufferedStream.Length);
				bufferedStream.Flush();
				//reset output buffer
				b_outputstream = new MemoryStream ();
				b_bufferedStream = new BufferedStream (b_outputstream);
			}
			} finally {
				writeLock.Release (1);
			}
		}

		/// <summary>
		/// Type 17, credentials and the recording id; receivedPrepareDownload handles the reply and
		/// its playlist.
		/// </summary>
		public void sendPrepareDownload(string Loginname, string Password, string recshowid){
			RalvavioDebug.Log (TAG + " sendPrepareDownload()");
			writeLock.WaitOne ();
			try {
			connectToServer ();
			connSetupLock.WaitOne ();
			connSetupLock.Release ();

			if (tcpClient != null && tcpClient.Connected) {
				//Answertype PrepareDownload (enum with Value 17)
				write_quint64 ((int)RequestType.PrepareDownload);
				write_qstring (Loginname);
				write_qstring (Password);
				write_qstring (recshowid);
				//Write Packet Size first
				b_bufferedStream.Flush();
				write_size_to_bufferedwriter(b_bufferedStream.Length);
				bufferedStream.Write (b_outputstream.GetBuffer(), 0, (int)b_bufferedStream.Length);
				bufferedStream.Flush();
				//reset output buffer
				b_outputstream = new MemoryStream ();
				b_bufferedStream = new BufferedStream (b_outputstream);
			}
			} finally {
				writeLock.Release (1);
			}
		}

		/// <summary>
		/// Credentials come before hostData, which is sent as a count and pairs in key order.
		/// </summary>
		public void sendGetDeviceData(string Loginname, string Password, SortedList hostData){
			RalvavioDebug.Log (TAG + " sendGetDeviceData()");

			writeLock.WaitOne ();
			try {
			connectToServer ();
			connSetupLock.WaitOne ();
			connSetupLock.Release ();

			if (tcpClient != null && tcpClient.Connected) {
				//Answertype GetDeviceData (enum with Value 18)
				write_quint64 ((int)RequestType.GetDeviceData);
				write_qstring (Loginname);
				write_qstring (Password);
				write_quint32 (hostData.Count);
				for (int i = 0; i < hostData.Count; i++) {
					write_qstring (hostData.GetKey (i).ToString());
					write_qstring (hostData.GetByIndex (i).ToString ());
				}
				b_bufferedStream.Flush();
				write_size_to_bufferedwriter(b_bufferedStream.Length);
				bufferedStream.Write (b_outputstream.GetBuffer(), 0, (int)b_bufferedStream.Length);
				bufferedStream.Flush();
				//reset output buffer
				b_outputstream = new MemoryStream ();
				b_bufferedStream = new BufferedStream (b_outputstream);
			}
			} finally {
				writeLock.Release (1);
			}
		}

		/// <summary>
		/// Type 19, credentials and hostId; receivedGetDeviceCommands turns the reply into a keyed
		/// list.
		/// </summary>
		public void sendGetDeviceCommands(string Loginname, string Password, string hostId){
			RalvavioDebug.Log (TAG + " sendGetDeviceCommands()");
			writeLock.WaitOne ();
			try {
			connectToServer ();
			connSetupLock.WaitOne ();
			connSetupLock.Release ();

			if (tcpClient != null && tcpClient.Connected) {
				//Answertype GetDeviceCommands (enum with Value 19)
				write_quint64 ((int)RequestType.GetDeviceCommands);
				write_qstring (Loginname);
				write_qstring (Password);
				write_qstring (hostId);
				//Write Packet Size first
				b_bufferedStream.Flush();
				write_size_to_bufferedwriter(b_bufferedStream.Length);
				bufferedStream.Write (b_outputstream.GetBuffer(), 0, (int)b_bufferedStream.Length);
				bufferedStream.Flush();
				//reset output buffer
				b_outputstream = new MemoryStream ();
				b_bufferedStream = new BufferedStream (b_outputstream);
			}
			} finally {
				writeLock.Release (1);
			}
		}

		/// <summary>
		/// Credentials first, then hostAndShow as a count and pairs, like the other map requests.
		/// </summary>
		public void sendNewDeviceCommand(string Loginname, string Password, SortedList hostAndShow){
			RalvavioDebug.Log (TAG + " sendNewDeviceCommand()");
			writeLock.WaitOne ();
			try {
			connectToServer ();
			connSetupLock.WaitOne ();
			connSetupLock.Release ();

			if (tcpClient != null && tcpClient.Connected) {
				//Answertype NewDeviceCommand (enum with Value 20)
				write_quint64 ((int)RequestType.NewDeviceCommand);
				write_qstring (Loginname);
				write_qstring (Password);
				write_quint32 (hostAndShow.Count);
				for (int i = 0; i < hostAndShow.Count; i++) {
					write_qstring (hostAndShow.GetKey (i).ToString());
					write_qstring (hostAndShow.GetByIndex (i).ToString ());
				}
				//Write Packet Size first
				b_bufferedStream.Flush();
				write_size_to_bufferedwriter(b_bufferedStream.Length);
				bufferedStream.Write (b_outputstream.GetBuffer(), 0, (int)b_bufferedStream.Length);
				bufferedStream.Flush();
				//reset output buffer
				b_outputstream = new MemoryStream ();
				b_bufferedStream = new BufferedStream (b_outputstream);
			}
			} finally {
				writeLock.Release (1);
			}
		}

		/// <summary>
		/// Type 21, credentials and hostId; receivedDeleteDevice reports the id and a flag back.
		/// </summary>
		public void sendDeleteDevice(string Loginname, string Password, string hostId){
			RalvavioDebug.Log (TAG + " sendDeleteDevice()");
			writeLock.WaitOne ();
			try {
			connectToServer ();
			connSetupLock.WaitOne ();
			connSetupLock.Release ();

			if (tcpClient != null && tcpClient.Connected) {
				//Answertype DeleteDevice (enum with Value 21)
				write_quint64 ((int)RequestType.DeleteDevice);
				write_qstring (Loginname);
				write_qstring (Password);
				write_qstring (hostId);
				//Write Packet Size first
				b_bufferedStream.Flush();
				write_size_to_bufferedwriter(b_bufferedStream.Length);
				bufferedStream.Write (b_outputstream.GetBuffer(), 0, (int)b_bufferedStream.Length);
				bufferedStream.Flush();
				//reset output buffer
				b_outputstream = new MemoryStream ();
				b_bufferedStream = new BufferedStream (b_outputstream);
			}
			} finally {
				writeLock.Release (1);
			}
		}

		/// <summary>
		/// Only the type and the address string are sent, without credentials;
		/// receivedResetUserPassword reads a single flag back.
		/// </summary>
		public void sendResetUserPassword(string Emailadresse)
		{
			RalvavioDebug.Log(TAG + " sendResetUserPassword()");
			writeLock.WaitOne();
			try {
			connectToServer();
			connSetupLock.WaitOne();
			connSetupLock.Release();
			//Check again for connection
			if (tcpClient != null && tcpClient.Connected)
			{
				//Answertype ResetUserPassword (enum with Value 22)
				write_quint64((int)RequestType.ResetUserPassword);

				//Emailadresse
				write_qstring(Emailadresse);

				b_bufferedStream.Flush();
				write_size_to_bufferedwriter(b_bufferedStream.Length);

				bufferedStream.Write(b_outputstream.GetBuffer(), 0, (int)b_bufferedStream.Length);
				bufferedStream.Flush();

				//reset output buffer
				b_outputstream = new MemoryStream();
				b_bufferedStream = new BufferedStream(b_outputstream);

			}
			} finally {
				writeLock.Release(1);
			}

		}

		/// <summary>
		/// Each value of statistics must be a SortedList, because foreach casts it and throws
		/// InvalidCastException otherwise. Records go out in the outer list's key order, each with
		/// its own count and pairs, and the outer keys are not sent.
		/// </summary>
		public void sendSaveStatistics(SortedList statistics)
		{
			RalvavioDebug.Log(TAG + " sendSaveStatistics()");
			writeLock.WaitOne();
			try {
			this.connectToServer();
			connSetupLock.WaitOne();
			connSetupLock.Release();

			//Check again for connection
			if (tcpClient != null && tcpClient.Connected)
			{
				write_quint64((int)RequestType.SaveStatistics);

				//Data
				write_quint32(statistics.Count);
				foreach (SortedList currStatRecord in statistics.Values)
				{
					write_quint32(currStatRecord.Count);
					for (int i = 0; i < currStatRecord.Count; i++)
					{
						write_qstring(currStatRecord.GetKey(i).ToString());
						write_qstring(currStatRecord.GetByIndex(i).ToString());
					}
				}

				b_bufferedStream.Flush();
				write_size_to_bufferedwriter(b_bufferedStream.Length);

				bufferedStream.Write(b_outputstream.GetBuffer(), 0, (int)b_bufferedStream.Length);
				bufferedStream.Flush();

				//reset output buffer
				b_outputstream = new MemoryStream();
				b_bufferedStream = new BufferedStream(b_outputstream);

			}

			} finally {
				writeLock.Release(1);
			}
		}
		//Received functions header:
		private void receivedAuthentication() {
			RalvavioDebug.Log(TAG +  " receivedAuthentication()");

			bool isAuthenticated;
			string loginname;
			string password;
			string response;
			// The wire order is flag, login, password, response. The signal takes response second,
			// so the read order must follow the wire, not the argument list.
			isAuthenticated = read_boolean ();
			loginname = read_qstring ();
			password = read_qstring ();
			response = read_qstring ();

			if (_SIGNALS.Instance.MANAGEMENT_SERVER_IS_AUTHENTICATED != null)
				_SIGNALS.Instance.MANAGEMENT_SERVER_IS_AUTHENTICATED (isAuthenticated, response, loginname, password);
		}

		private void receivedCloseConnection() {
			RalvavioDebug.Log (TAG + " receivedCloseConnection()");
			tcpClient.Close ();
		}

		private void receivedPingTest() {
			RalvavioDebug.Log (TAG + " receivedPingTest()");
			// The wire order is server time first, then version.
			string currentDate = read_qstring ();
			RalvavioDebug.Log (TAG + " read currentdate: " + currentDate);

			string currentVersion = read_qstring ();
			RalvavioDebug.Log (TAG + " read currentVersion: " + currentVersion);

			CultureInfo provider = CultureInfo.InvariantCulture;
			// The time must match this pattern exactly, with a literal T and no fraction or zone.
			// Otherwise the exception is logged and convertedDate stays default(DateTime),
			// DateTime.MinValue, which is still passed on with online set to true.
			string format = "yyyy-MM-ddTHH:mm:ss";

			DateTime convertedDate = new DateTime();
			try{
				convertedDate = DateTime.ParseExact(currentDate, format, provider);
			}catch(Exception e) {
				RalvavioDebug.Log(TAG + " exception: " + e.Message);
				//Date from server was in the wrong format!!!
			}


			if (_SIGNALS.Instance.MANAGEMENT_SERVER_IS_ONLINE != null)
				_SIGNALS.Instance.MANAGEMENT_SERVER_IS_ONLINE (true, convertedDate, currentVersion);
		}

		private void receivedGetMsServers() {
			RalvavioDebug.Log (TAG + " receivedGetMsServers()");
			string address;
			string port;
			// The port arrives as a string and is passed on without parsing.
			address = read_qstring ();
			port = read_qstring ();

			if (_SIGNALS.Instance.MANAGEMENT_SERVER_HAS_NEW_MSSERVER != null)
				_SIGNALS.Instance.MANAGEMENT_SERVER_HAS_NEW_MSSERVER (address, port);

		}

		private void receivedRegistrationUserData() {
			RalvavioDebug.Log (TAG + " receivedRegistrationUserData()");
			//Bool indicating if data is valid or if there is an error
			bool dataSuccess = read_boolean ();
			string key, data;
			SortedList datalist = new SortedList ();
			//Get Errormessage
			if (dataSuccess) {
				// On success a count and that many pairs follow. SortedList.Add throws
				// ArgumentException on a repeated key, which ends this packet's handling without a
				// signal.
				int totalValue = read_quint32 ();
				for (int i = 0; i < totalValue; i++) {
					key = read_qstring ();
					data = read_qstring ();
					datalist.Add (key, data);
					RalvavioDebug.Log (TAG + " receivedRegistrationUserData key: " + key + " value: " + data);
				}
			} else {
				// On failure only one string follows; it is stored under errorMessage so listeners
				// receive the same map type either way.
				datalist.Add ("errorMessage", read_qstring ());
			}

			if (_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_REGISTRATION_USER_DATA != null)
				_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_REGISTRATION_USER_DATA (dataSuccess, datalist);
		}

		private void receivedRegistrationPaymentData() {
			RalvavioDebug.Log(TAG + " receivedRegistrationPaymentData()");
			//Bool indicating if data is valid or if there is an error
			bool dataSuccess = read_boolean ();
			SortedList datalist = new SortedList ();
			//Get Errormessage
			if (dataSuccess) {
				string key, data;
				// Same layout as the user-data reply: a count and pairs on success, one error
				// string otherwise.
				int totalValue = read_quint32 (); 
				for (int i = 0; i < totalValue; i++) {
					key = read_qstring ();
					data = read_qstring ();
					datalist.Add (key, data);
				}
			} else {
				string errorMessage = read_qstring ();
				datalist.Add ("errorMessage", errorMessage);
			}

			if (_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_REGISTRATION_PAYMENT_DATA != null)
				_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_REGISTRATION_PAYMENT_DATA (dataSuccess, datalist);
		}

		private void receivedLocationCheck() {
			RalvavioDebug.Log (TAG + " receivedLocationCheck()");

			bool next;
			SortedList locationData = new SortedList ();

			// The flag selects one of two layouts: four strings on success, or an error message
			// and lastUpdateGeneral otherwise. lastUpdateGeneral lands in the map on both paths.
			next = read_boolean ();

			//Read Values
			if(next) {
				locationData.Add ("objectid", read_qstring ());
				locationData.Add ("objectname", read_qstring ());
				locationData.Add ("lastUpdate", read_qstring ());
				locationData.Add ("lastUpdateGeneral", read_qstring ());
			}
			else {
				locationData.Add ("errorMessage", read_qstring ());
				locationData.Add ("lastUpdateGeneral", read_qstring ());
			}

			if (_SIGNALS.Instance.MANAGEMENT_SERVER_LOCATION_CHECK_RESULT != null)
				_SIGNALS.Instance.MANAGEMENT_SERVER_LOCATION_CHECK_RESULT (next, locationData);
		}

		private void receivedLocationUpdate() {
			RalvavioDebug.Log (TAG + " receivedLocationUpdate()");

			string objectid, lastUpdate;

			bool next;
			SortedList channelInfo;
			SortedList channelList = new SortedList ();
			SortedList logoList = new SortedList ();

			// The header fields come before the first continuation flag, and each record ends with
			// its own flag, so a list of N records carries N + 1 flags.
			objectid = read_qstring ();
			lastUpdate = read_qstring ();

			next = read_boolean ();
			RalvavioDebug.Log (TAG + " receivedLocationUpdate() next: " + next);


			// Object id "0" --> general channel list with logos
			if (objectid == "0") {

				//Read Global Channel Information from Server
				while (next) {
					channelInfo = new SortedList ();
					channelInfo.Add ("channelid", read_qstring ());
					channelInfo.Add ("displayname", read_qstring ());
					channelInfo.Add ("epgname", read_qstring ());
					channelInfo.Add ("streamingChannel", read_qstring ());
					channelInfo.Add ("recorderChannel", read_qstring ());
					// The logo sits on the wire between recorderChannel and hdQuality, so it is
					// read at this point and stored in logoList under the channelid;
					// read_bytearray can yield null here.
					logoList.Add (channelInfo.GetByIndex (channelInfo.IndexOfKey ("channelid")), read_bytearray ());
					channelInfo.Add ("hdQuality", read_qstring ());
					channelInfo.Add ("packageid", read_qstring ());
					channelInfo.Add ("errorMessage", read_qstring ());
					next = read_boolean ();
					// Keys are the channelid strings, and a repeated channelid makes Add throw
					// ArgumentException, which drops the whole update without a signal.
					channelList.Add (channelInfo.GetByIndex(channelInfo.IndexOfKey("channelid")), channelInfo);

					RalvavioDebug.Log (TAG + " 0 receivedLocationUpdate() globalchannelinfo: " + channelInfo.GetByIndex (channelInfo.IndexOfKey ("channelid")));

				}
			} else {
				//Read local Channel Information from Server
				while (next) {
					// Per-location records carry only channelid and localmrl, and logoList stays
					// empty on this path.
					channelInfo = new SortedList ();
					channelInfo.Add ("channelid", read_qstring ());
					channelInfo.Add ("localmrl", read_qstring ());
					next = read_boolean ();
					channelList.Add (channelInfo.GetByIndex(channelInfo.IndexOfKey("channelid")), channelInfo);
					RalvavioDebug.Log (TAG + " 1 receivedLocationUpdate() localchannelinfo");
				}
			}
			if (_SIGNALS.Instance.MANAGEMENT_SERVER_LOCATION_UPDATE_RESULT != null)
				_SIGNALS.Instance.MANAGEMENT_SERVER_LOCATION_UPDATE_RESULT (objectid, lastUpdate, channelList, logoList);
		}

		private void receivedEpgUpdate() {
			RalvavioDebug.Log (TAG + " receivedEpgUpdate()");
			// One packet carries at most one show; a false flag sends the signal with null instead
			// of a map.
			bool hasShow = read_boolean ();
			SortedList showInfo = null;
			if (hasShow) {
				showInfo = new SortedList ();
				showInfo.Add ("showid", read_qstring ());
				showInfo.Add ("channelid", read_qstring ());
				showInfo.Add ("startdate", read_qstring ());
				showInfo.Add ("enddate", read_qstring ());
				showInfo.Add ("title", read_qstring ());
				showInfo.Add ("subtitle", read_qstring ());
				showInfo.Add ("content", read_qstring ());
				showInfo.Add ("lantarenid", read_qstring ());

				RalvavioDebug.Log (TAG + " receivedEpgUpdate() showid " + showInfo.GetByIndex (showInfo.IndexOfKey ("showid")) 
					+ " title " + showInfo.GetByIndex (showInfo.IndexOfKey ("title")) + " startdate: " + showInfo.GetByIndex (showInfo.IndexOfKey ("startdate")));

				if (_SIGNALS.Instance.MANAGEMENT_SERVER_HAS_NEW_EPGSHOW != null)
					_SIGNALS.Instance.MANAGEMENT_SERVER_HAS_NEW_EPGSHOW(showInfo);
			} else
				if (_SIGNALS.Instance.MANAGEMENT_SERVER_HAS_NEW_EPGSHOW != null)
					_SIGNALS.Instance.MANAGEMENT_SERVER_HAS_NEW_EPGSHOW(null);

		}

		private void receivedRegistrationDataUpdate() {
			RalvavioDebug.Log (TAG + " receivedRegistrationDataUpdate()");
			SortedList registrationData = new SortedList ();
			int totalValue = read_quint32 ();
			for (int i = 0; i < totalValue; i++) {
				// C# evaluates arguments left to right, so the first read_qstring is the key and
				// the second the value.
				registrationData.Add (read_qstring (), read_qstring ());
			}
			// All three logged keys must be present: a missing key gives index -1, and
			// GetByIndex(-1) throws ArgumentOutOfRangeException before the signal.
			RalvavioDebug.Log (TAG + "receivedRegistrationDataUpdate() Kundennummer " + registrationData.GetByIndex (registrationData.IndexOfKey ("Kundennummer"))
				+ " Vorname " + registrationData.GetByIndex (registrationData.IndexOfKey ("Vorname")) + " Nachname: " + registrationData.GetByIndex (registrationData.IndexOfKey ("Nachname")));

			if (_SIGNALS.Instance.MANAGEMENT_SERVER_NEW_REGISTRATIONDATA_RECEIVED != null)
				_SIGNALS.Instance.MANAGEMENT_SERVER_NEW_REGISTRATIONDATA_RECEIVED (registrationData);
		}

		private void receivedTariffData() {
			RalvavioDebug.Log (TAG + " receivedTariffData()");

			//Received Tariff-Packet List (all tariff-packets)
			int anzPakete, anzPaketData;
			SortedList dataList, paketList;
			SortedList all_tarifPakete = new SortedList();
			// Four sections follow one another in one packet: all tariff packets, all tariff
			// options, the current packet as a flat map, and the current options. Each is
			// signalled as soon as it is read, so an exception later in the packet leaves the
			// earlier signals already delivered.
			anzPakete = read_quint32 ();
			for (int i = 0; i < anzPakete; i++) {
				paketList = new SortedList ();
				anzPaketData = read_quint32 ();
				for (int j = 0; j < anzPaketData; j++) {
					paketList.Add (read_qstring (), read_qstring ());
				}
				// The keys are strings in a SortedList, so they sort as text, not by number: with
				// eleven packets "tarifPakete10" sorts before "tarifPakete2".
				all_tarifPakete.Add ("tarifPakete" + i, paketList);
			}
			if (_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_TARIFF_PACKETS != null) {
				RalvavioDebug.Log (TAG + " MANAGEMENT_SERVER_RECEIVED_TARIFF_PACKETS");
				_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_TARIFF_PACKETS (all_tarifPakete);
			}

			//Received Tariff-Optons-List (all tariff-options)
			all_tarifPakete = new SortedList();
			anzPakete = read_quint32 ();
			for (int i = 0; i < anzPakete; i++) {
				paketList = new SortedList ();
				anzPaketData = read_quint32 ();
				for (int j = 0; j < anzPaketData; j++) {
					paketList.Add (read_qstring (), read_qstring ());
				}
				all_tarifPakete.Add ("tarifOptionen" + i, paketList);
			}
			if (_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_TARIFF_OPTIONS != null) {
				RalvavioDebug.Log (TAG + " MANAGEMENT_SERVER_RECEIVED_TARIFF_OPTIONS");
				_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_TARIFF_OPTIONS (all_tarifPakete);
			}

			//Received Pakete-List
			dataList = new SortedList ();
			// The current packet has no outer count, only one pair count and its pairs.
			anzPaketData = read_quint32 ();
			for (int j = 0; j < anzPaketData; j++) {
				dataList.Add (read_qstring (), read_qstring ());
			}
			if (_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_CURRENT_TARIFF_PACKET != null) {
				RalvavioDebug.Log (TAG + " MANAGEMENT_SERVER_RECEIVED_CURRENT_TARIFF_PACKET");
				_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_CURRENT_TARIFF_PACKET (dataList);
			}
			// Received options List
			all_tarifPakete = new SortedList();
			anzPakete = read_quint32 ();
			for (int i = 0; i < anzPakete; i++) {
				paketList = new SortedList ();
				anzPaketData = read_quint32 ();
				for (int j = 0; j < anzPaketData; j++) {
					paketList.Add (read_qstring (), read_qstring ());
				}
				// The aktTarifOptionen prefix keeps these keys apart from the tarifOptionen list
				// signalled earlier.
				all_tarifPakete.Add ("aktTarifOptionen" + i, paketList);
			}
			if (_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_CURRENT_TARIFF_OPTIONS != null) {
				RalvavioDebug.Log (TAG + " MANAGEMENT_SERVER_RECEIVED_CURRENT_TARIFF_OPTIONS");
				_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_CURRENT_TARIFF_OPTIONS(all_tarifPakete);
			}
		}

		private void receivedTariffPacketSavedACK() {
			RalvavioDebug.Log (TAG + " receivedTariffPacketSavedACK()");

			//Bool indicating if data is valid or if there is an error
			bool dataSuccess = read_boolean ();
			SortedList datalist = new SortedList ();
			//Get Errormessage
			if (dataSuccess) {
				// Success carries the saved pairs and failure one error string, as in the
				// registration replies.
				int totalValue = read_quint32 (); 
				for (int i = 0; i < totalValue; i++) {
					datalist.Add (read_qstring (), read_qstring ());
				}
			} else {
				datalist.Add ("errorMessage", read_qstring ());
			}


			if (_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_TARIFF_PACKET_SAVED_ACK_SIGNAL != null)
				_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_TARIFF_PACKET_SAVED_ACK_SIGNAL (dataSuccess, datalist);
		}

		/// <summary>
		/// Reply to sendCurrentTariffOptions: on success a list of option maps keyed tarifOptionen
		/// plus index, on failure a single errorMessage entry.
		/// </summary>
		public void receivedTariffOptionsSavedACK() {
			RalvavioDebug.Log(TAG + " receivedTariffOptionsSavedACK()");

			SortedList datalist,  all_tarifPakete;
			bool dataSuccess = read_boolean ();
			datalist = new SortedList ();

			if (dataSuccess) {
				int anzPakete, anzPaketData;
				anzPakete = read_quint32 ();
				for (int i = 0; i < anzPakete; i++) {
					all_tarifPakete = new SortedList ();
					anzPaketData = read_quint32 ();
					for (int j = 0; j < anzPaketData; j++) {
						all_tarifPakete.Add (read_qstring (), read_qstring ());
					}
					datalist.Add ("tarifOptionen" + i, all_tarifPakete);
				}
			} else {
				datalist.Add ("errorMessage", read_qstring ());
			}

			if (_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_TARIFF_OPTION_SAVED_ACK_SIGNAL != null)
				_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_TARIFF_OPTION_SAVED_ACK_SIGNAL (dataSuccess, datalist);
		}

		/// <summary>
		/// Reply to sendRecordShow: a status flag and three strings, passed on in the order they
		/// were read.
		/// </summary>
		public void receivedRecordShow() {
			RalvavioDebug.Log (TAG + " receivedRecordShow()");

			bool status = read_boolean();
			string responseMessage = read_qstring();
			string discSpace = read_qstring();
			string scheduleId = read_qstring();

			if (_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_RECORD_SHOW_SIGNAL != null)
				_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_RECORD_SHOW_SIGNAL (status, responseMessage, discSpace, scheduleId);
		}

		/// <summary>
		/// Reply to sendStopRecording: a status flag, a message, the disc space string and the
		/// recording id, passed on in the order they were read.
		/// </summary>
		public void receivedStopRecording() {
			RalvavioDebug.Log(TAG + " receivedStopRecording() ");

			bool status = read_boolean();
			string responseMessage = read_qstring();
			string discSpace = read_qstring();
			string recShowId = read_qstring();
			if (_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_STOP_RECORDING_SIGNAL != null)
				_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_STOP_RECORDING_SIGNAL (status, responseMessage, discSpace, recShowId);
		}

		public void receivedGetShowData() {
			RalvavioDebug.Log (TAG + " receivedGetShowData()");
			//Bool for check if theres another packet
			bool next = read_boolean ();
			// The list signal brackets the records: true before the first record, one
			// GET_SHOW_DATA signal per record, then the value of next after the loop. The loop
			// only ends when next is false, so that final call carries false.
			if (_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_SHOW_DATA_LIST != null)
				_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_SHOW_DATA_LIST(true);

			RalvavioDebug.Log (TAG + " next " + next);

			while(next) {

				// Twelve strings per record in this fixed order, followed by the flag that says
				// whether another record follows.
				string title = read_qstring ();
				string channel = read_qstring ();
				string date = read_qstring ();
				string actualDate = read_qstring ();
				string content = read_qstring ();
				string quality = read_qstring ();
				string duration = read_qstring ();
				string filepath = read_qstring ();
				string scheduled = read_qstring ();
				string finished = read_qstring ();
				string size = read_qstring ();
				string recshowid = read_qstring ();

				RalvavioDebug.Log (TAG + " recshowid " + recshowid);
				if (_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_GET_SHOW_DATA_SIGNAL != null)
					_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_GET_SHOW_DATA_SIGNAL (title, channel, date, actualDate, content, quality, duration, filepath, scheduled, finished, size, recshowid);

				next = read_boolean ();

			}

			if (_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_SHOW_DATA_LIST != null)
				_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_SHOW_DATA_LIST(next);
		}

		public void receivedDeleteRecording() {
			RalvavioDebug.Log (TAG + " receivedDeleteRecording()");

			bool status = read_boolean();
			string responseMessage = read_qstring();
			string recShowId = read_qstring();

			// The signal takes recShowId before responseMessage, the reverse of the wire order.
			if (_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_DELETE_RECORDING_SIGNAL != null)
				_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_DELETE_RECORDING_SIGNAL (status, recShowId, responseMessage);
		}

		public void receivedPrepareDownload() {
			RalvavioDebug.Log (TAG + " receivedPrepareDownload()");

			bool status = read_boolean();
			string responseMessage = read_qstring();
			string recShowId = read_qstring();
			SortedList masterPlaylist = null;

			// The playlist map is read only on success; on failure masterPlaylist stays null, and
			// nothing is read after recShowId.
			if (status) {
				masterPlaylist = new SortedList ();
				int count = read_quint32 (); 
				for (int i = 0; i<count; i++) {
					masterPlaylist.Add (read_qstring(), read_qstring());
				}
			}
			if (_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_PREPARE_DOWNLOAD_SIGNAL != null)
				_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_PREPARE_DOWNLOAD_SIGNAL (status, recShowId, responseMessage, masterPlaylist);
		}

		public void receivedGetDeviceData(){
			RalvavioDebug.Log (TAG + " getDeviceData()");

			// The error string is read first, and a host count follows even when it is set. Each
			// host comes as its own count and pairs, stored under device plus index.
			string errorMsg = read_qstring ();
			int anzahlHosts = read_quint32 ();
			SortedList deviceInformation = new SortedList ();
			SortedList hosts;
			int anzahlValues;
			for (int i = 0; i < anzahlHosts; i++) {
				hosts = new SortedList ();
				anzahlValues = read_quint32 ();
				for (int j = 0; j < anzahlValues; j++) {
					hosts.Add (read_qstring (), read_qstring ());
				}
				deviceInformation.Add ("device" + i, hosts);
			}
			if (_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_GET_DEVICE_DATA_SIGNAL != null) {
				_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_GET_DEVICE_DATA_SIGNAL (errorMsg, deviceInformation);
			}
		}

		public void receivedGetDeviceCommands () {
			RalvavioDebug.Log (TAG + " receivedGetDeviceCommands()");

			SortedList mrlSortedList = new SortedList ();
			int count = read_quint32 (); 
			for (int i = 0; i<count; i++) {
				// Commands arrive as bare strings under generated keys, and as text keys
				// "devicecommand10" sorts before "devicecommand2".
				mrlSortedList.Add ("devicecommand"+i, read_qstring());
			}


			if (_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_GET_DEVICE_COMMANDS_SIGNAL != null)
				_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_GET_DEVICE_COMMANDS_SIGNAL (mrlSortedList);
		}

		public void receivedNewDeviceCommand () {
			RalvavioDebug.Log (TAG + " receivedNewDeviceCommand()");

			// queueId precedes errorMsg on the wire.
			string queueId = read_qstring ();
			string errorMsg = read_qstring ();
			if (_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_NEW_DEVICE_COMMAND_SIGNAL != null) {
				_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_NEW_DEVICE_COMMAND_SIGNAL (queueId, errorMsg);
			}
		}

		public void receivedDeleteDevice () {
			RalvavioDebug.Log (TAG + " receivedDeleteDevice()");

			// The id comes first and the flag after it, unlike the replies that lead with a status
			// flag.
			string id = read_qstring ();
			bool deleted = read_boolean ();
			if (_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_DELETE_DEVICE_SIGNAL != null) {
				_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_DELETE_DEVICE_SIGNAL (id, deleted);
			}
		}





		public void receivedResetUserPassword()
		{
			RalvavioDebug.Log(TAG + " receivedResetUserPassword()");

			// The reply is a single flag.
			bool sent = read_boolean();

			if (_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_RESET_USER_PASSWORD != null)
			{
				_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_RESET_USER_PASSWORD(sent);
			}
		}

		public void receivedSaveStatistics()
		{
			RalvavioDebug.Log(TAG + " receivedSaveStatistics()");
			// The reply is a single string, handed on unchanged.
			string errorMsg = read_qstring();

			if (_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_SAVE_STATISTICS != null)
			{
				_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_SAVE_STATISTICS(errorMsg);
			}
		}

		public void receivedChannelPackages()
		{
			RalvavioDebug.Log(TAG + " receivedChannelPackages()");
			SortedList packageSortedList = new SortedList ();

			// A flag-driven list like the channel lists: each epgname and packageid pair is
			// followed by a flag, and a repeated epgname makes Add throw ArgumentException before
			// the signal.
			bool next = read_boolean();
			while (next) {
				string epgname = read_qstring();
				string packageid = read_qstring();
				packageSortedList.Add ( epgname, packageid );
				next = read_boolean();
			}

			if (_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_CHANNELPACKAGES != null)
			{
				_SIGNALS.Instance.MANAGEMENT_SERVER_RECEIVED_CHANNELPACKAGES(packageSortedList);
			}
		}
	}

}
