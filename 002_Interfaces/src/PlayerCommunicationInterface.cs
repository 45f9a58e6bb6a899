/*
 * Carries serialized objects over one TCP connection between two players. It acts either as the
 * client that connects to a host or as the server that waits for a single peer. Both roles end in
 * the same state: a TcpClient, its NetworkStream, and a BinaryReader/BinaryWriter pair, after
 * which SendObject and ReceiveObject exchange length-prefixed BinaryFormatter payloads. Operations
 * do not throw; each stores its failure in an exception field that the caller reads afterwards
 * through the matching property. Each blocking operation also has a Begin/End pair that runs it
 * through a delegate's BeginInvoke, and a connection must exist before any send or receive.
 */
using System;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Networking.PCP.Messages;


public class PlayerCommunicationInterface
{
	/// <summary>
	/// Each delegate type matches the signature of one synchronous method below, so a Begin method
	/// can run that method through BeginInvoke.
	/// </summary>
	private delegate void	CloseConnectionDelegate							();
	private delegate void	CloseListenDelegate								();
	private delegate void	EstablishConnectionDelegate						(string hostname, int port);
	private delegate void	OpenListenDelegate								(int port);
	private delegate object	ReceiveObjectDelegate							();
	private delegate void	SendObjectDelegate								(object value);
	private delegate void	WatchNetworkConnection							();

	////the largest message read; a peer's length above it is refused before anything is allocated
	private const int							MaxMessageSize							=	16 * 1024 * 1024;

	/// <summary>
	/// Each Begin call replaces the stored delegate, and the matching End call uses whatever
	/// delegate is stored at that moment, so only one pending call of each kind can be ended
	/// correctly.
	/// </summary>
	private EstablishConnectionDelegate			_establishConnecitonDelegate;				////to avoid blocking, main thread can call subsequent connections using a seperate thread
	private CloseConnectionDelegate				_closeConnectionDelegate;					////and uses callbacks to tell whether the connection was successful
	private OpenListenDelegate					_openListenDelegate;
	private CloseListenDelegate					_closeListenDelegate;
	private SendObjectDelegate					_sendObjectDelegate;
	private ReceiveObjectDelegate				_receiveObjectDelegate;

	private TcpListener							_tcpListener;
	private TcpClient							_tcpClient;
	private NetworkStream						_networkStream;
	private BinaryReader						_binaryReader;
	private BinaryWriter						_binaryWriter;

	/// <summary>
	/// Set true once AcceptConnection or OpenConnection has built the streams, and false by
	/// CloseConnection; ReceiveObject waits for data only while it is true.
	/// </summary>
	private	bool								_connectionEstablished;
	/// <summary>
	/// Milliseconds that Listen sleeps between checks for a pending connection; it is 500 unless a
	/// constructor or SetListenSleepTimeout sets another value.
	/// </summary>
	private int									_listenSleepTimeout;

	/// <summary>
	/// Each of these is cleared when its operation starts and then holds the exception caught
	/// during it, or null on success; an accept failure inside Listen lands in _connectException,
	/// not _listenException.
	/// </summary>
	private Exception							_connectException;
	private Exception							_listenException;

	private Exception							_sendMessageException;
	private Exception							_receiveMessageException;

	public	PlayerCommunicationInterface										()
	{
		_listenSleepTimeout	= 500;
	}

	public	PlayerCommunicationInterface										(int timeout)
	{
		_listenSleepTimeout = timeout;
	}

	~PlayerCommunicationInterface												()
	{

	}
	
	////get only properties
	public Exception															ConnectException		{ get { return _connectException; } }
	public Exception															ListenException			{ get { return _listenException; } }
	public Exception															SendMessageException	{ get { return _sendMessageException; } }
	public Exception															ReceiveMessageException	{ get { return _receiveMessageException; } }

	public void																	Shutdown										(CloseConnectionMessage message)
	{

	}

	/// <summary>
	/// Parses a dash-separated hex MAC such as AA-BB-CC-DD-EE-FF into bytes, then broadcasts a
	/// 102-byte UDP packet to port 40000: six 0xFF bytes followed by the MAC repeated sixteen
	/// times. A MAC with fewer than six parts throws while the packet is filled, and a non-hex part
	/// throws in Convert.ToByte; neither is caught here.
	/// </summary>
	public void																	WakeOnLan												(string macAdressString)
	{
		byte[]																	mac										= null;
		string[]																tempstringarray							= macAdressString.Split('-');
		int																		i;

		mac									=	new byte[tempstringarray.Length];

		for(i=0;i<tempstringarray.Length;i++)
		{
			mac[i]								=	System.Convert.ToByte(tempstringarray[i],16);
		}

		UdpClient																UDPC									= new UdpClient();
		UDPC.Connect(IPAddress.Broadcast, 40000);
		byte[]																	packet									= new byte[17 * 6];
		for(i=0;i<6;i++) 
		{
			packet[i]							=	(byte)0xFF;
		}
		for (i=1; i<=16; i++)
		{
			for(int j=0;j<6;j++)
			{
				// Copy i of the MAC starts at byte i*6, so copy 1 fills bytes 6..11 and copy 16
				// fills bytes 96..101, the packet's last byte.
				packet[i*6 + j]					=	mac[j];
			}
		}
		UDPC.Send(packet, packet.Length);
	}

	////client-side only methods
	public void																	SetListenSleepTimeout									(int timeout)
	{
		_listenSleepTimeout = timeout;
	}

	/// <summary>
	/// Resolves the host and connects through OpenConnection; the machine's own name goes straight
	/// to the loopback address without a DNS lookup. Failures, such as an unknown host, end up in
	/// ConnectException.
	/// </summary>
	public void																	EstablishConnection										(string hostname, int port)
	{
		_connectException				=	null;

		try
		{
			IPEndPoint															localhost								= null;

			if(hostname.Equals(Environment.MachineName))
			{
				localhost						=	new IPEndPoint(IPAddress.Loopback, port);
			}
			else
			{
				IPHostEntry														hostEntry								= Dns.GetHostEntry(hostname);
				// Falls back to the first listed address, which may be IPv6, when no IPv4 address
				// is found; an empty list throws here and is caught below.
				IPAddress														address									= hostEntry.AddressList[0];
				foreach(IPAddress candidate in hostEntry.AddressList)
				{
					if(candidate.AddressFamily == AddressFamily.InterNetwork)
					{
						address					=	candidate;
						break;
					}
				}
				localhost						=	new IPEndPoint(address, port);
			}
			
			OpenConnection(localhost);
		}
		catch(Exception e)
		{
			_connectException			=	e;
		}
	}

	////async method for subsequent connections
	public IAsyncResult															BeginEstablishConnection									(string hostname, int port, AsyncCallback callback, object state)
	{
		// Runs EstablishConnection on a pool thread and fires the callback when it finishes;
		// because the method catches its own errors, ConnectException reports whether it worked,
		// not EndEstablishConnection.
		_establishConnecitonDelegate	=	new EstablishConnectionDelegate(EstablishConnection);
		return _establishConnecitonDelegate.BeginInvoke(hostname, port, callback, state);
	}

	public void																	EndEstablishConnection									(IAsyncResult asyncResult)
	{
		_establishConnecitonDelegate.EndInvoke(asyncResult);
	}

	/// <summary>
	/// Does nothing unless a connection was established, so a second call has no effect. The flag
	/// is cleared before closing so a ReceiveObject that is polling stops waiting.
	/// </summary>
	public void																	CloseConnection											()
	{
		if(_connectionEstablished)
		{
			_connectionEstablished			=	false;

			_binaryReader.Close();
			_binaryWriter.Close();
			_tcpClient.Close();
		}
	}

	////async
	public IAsyncResult															BeginCloseConnection									(AsyncCallback callback, object state)
	{
		_closeConnectionDelegate		=	new CloseConnectionDelegate(CloseConnection);
		return _closeConnectionDelegate.BeginInvoke(callback, state);
	}
	
	public void																	EndCloseConnection										(IAsyncResult asyncResult)
	{
		_closeConnectionDelegate.EndInvoke(asyncResult);
	}

	////server-side only methods
	public void																	Listen													(int port)
	{
		_listenException				=	null;

		try
		{
			// Listens on every interface with a backlog of one, then checks Pending every
			// _listenSleepTimeout milliseconds until a peer is waiting, so this thread stays here
			// until someone connects. StopListen from another thread makes Pending throw, which
			// ends the wait with the error in ListenException.
			_tcpListener				=	new TcpListener(IPAddress.Any, port);
			_tcpListener.Start(1);	////1 concurrent connection

			while(!_tcpListener.Pending())
			{
				Thread.Sleep(_listenSleepTimeout);
			}
			
			AcceptConnection();
		}
		catch(Exception e)
		{
			_listenException			=	e;
		}
	}

	public IAsyncResult															BeginListen												(int port, AsyncCallback callback, object state)
	{
		_openListenDelegate				=	new OpenListenDelegate(Listen);
		return _openListenDelegate.BeginInvoke(port, callback, state);
	}

	public void																	EndListen												(IAsyncResult asyncResult)
	{
		_openListenDelegate.EndInvoke(asyncResult);

		_openListenDelegate				=	null;
	}

	public void																	StopListen												()
	{
		if(_tcpListener != null)
		{
			_tcpListener.Stop();
		}
	}

	////async
	public IAsyncResult															BeginStopListen											(AsyncCallback callback, object state)
	{
		_closeListenDelegate			=	new CloseListenDelegate(StopListen);
		return _closeListenDelegate.BeginInvoke(callback, state);
	}

	public void																	EndStopListen											(IAsyncResult asyncResult)
	{
		_closeListenDelegate.EndInvoke(asyncResult);
	}

	/// <summary>
	/// Frames each object as a four-byte little-endian length followed by the serialized bytes, so
	/// a 300-byte payload goes out as 304 bytes; ReceiveObject reads the same layout. Any failure,
	/// including use before a connection exists, is kept in SendMessageException instead of being
	/// thrown.
	/// </summary>
	public void																	SendObject												(object obj)
	{
		_sendMessageException			=	null;

		try
		{
			byte[]																data									=	SerializeObject(obj);

			_binaryWriter.Write(data.Length);
			_binaryWriter.Flush();
			_binaryWriter.Write(data);
			_binaryWriter.Flush();
		}
		catch(Exception e)
		{
			_sendMessageException		=	e;
		}
	}

	public IAsyncResult															BeginSendObject											(object obj, AsyncCallback callback, object state)
	{
		_sendObjectDelegate				=	new SendObjectDelegate(SendObject);
		return _sendObjectDelegate.BeginInvoke(obj, callback, state);
	}

	public void																	EndSendObject											(IAsyncResult asyncResult)
	{
		_sendObjectDelegate.EndInvoke(asyncResult);
	}

	/// <summary>
	/// Returns the next object, a LostConnectionMessage when nothing arrives in time, or null when
	/// reading or deserializing fails, with the cause kept in ReceiveMessageException.
	/// </summary>
	public object																ReceiveObject											()
	{
		_receiveMessageException		=	null;

		object																	obj										=	null;

		double																	ticksWaited								=	0;

		try
		{
			// Polls every 5 ms for up to 500 checks, about 2.5 seconds plus scheduling delay,
			// before treating silence as a lost connection. When the flag is false the loop is
			// skipped and the read below is attempted directly.
			while(!_networkStream.DataAvailable && _connectionEstablished)
			{
				ticksWaited					++;
				if(ticksWaited >= 500)
				{
					return					new LostConnectionMessage();
				}
				else
				{
					Thread.Sleep(5);
				}
			}
			int																	numBytes								=	_binaryReader.ReadInt32();
			// The length is checked before ReadBytes allocates, so a negative or oversized length
			// from the peer fails the receive instead of reserving memory for it.
			if(numBytes < 0 || numBytes > MaxMessageSize)
			{
				throw new InvalidDataException("Message length out of range: " + numBytes);
			}

			// ReadBytes returns fewer bytes if the stream ends early, and the one-second receive
			// timeout applies to each read here.
			byte[]																data									=	_binaryReader.ReadBytes(numBytes);
			
			obj								=	DeserializeObject(data);
		}
		catch(Exception e)
		{
			_receiveMessageException	=	e;
		}

		return obj;
	}

	public IAsyncResult															BeginReceiveObject										(AsyncCallback callback, object state)
	{
		_receiveObjectDelegate			=	new ReceiveObjectDelegate(ReceiveObject);
		return _receiveObjectDelegate.BeginInvoke(callback, state);
	}

	public object																EndReceiveObject										(IAsyncResult asyncResult)
	{
		return _receiveObjectDelegate.EndInvoke(asyncResult);
	}

	////helpers for server to lisen for a connection
	private void																AcceptConnection										()
	{
		_connectException				=	null;

		try
		{
			// Accepts only while _tcpClient is still null; otherwise it returns without touching
			// the existing client.
			if(_tcpClient==null)
			{
			_tcpClient					=	_tcpListener.AcceptTcpClient();
			// NoDelay sends the small length write and the payload write without Nagle buffering.
			_tcpClient.NoDelay			=	true;

			InitializeTcpClientTimeouts();

			_networkStream				=	_tcpClient.GetStream();
			InitializeStreamHandler(_networkStream);

			_connectionEstablished		=	true;
			}
		}
		catch(Exception e)
		{
			_connectException			=	e;
		}
	}

	////helpers for client to establish a connection
	private void																OpenConnection											(IPEndPoint ipEndPoint)
	{
		try
		{
			_tcpClient					=	new TcpClient();
			_tcpClient.Connect(ipEndPoint);
			_tcpClient.NoDelay			=	true;

			InitializeTcpClientTimeouts();

			_networkStream				=	_tcpClient.GetStream();
			InitializeStreamHandler(_networkStream);

			_connectionEstablished		=	true;
		}
		catch(Exception e)
		{
			_connectException			=	e;
		}
	}

	private void																InitializeStreamHandler									(NetworkStream networkStream)
	{
		// Reader and writer share the one NetworkStream, and closing either one also closes that
		// stream.
		_binaryReader					=	new BinaryReader(networkStream);
		_binaryWriter					=	new BinaryWriter(networkStream);
	}

	private void																InitializeTcpClientTimeouts								()
	{
		// With one-second limits, any single blocking read or write that stalls longer throws, and
		// SendObject or ReceiveObject records that exception.
		_tcpClient.ReceiveTimeout		=	1000;
		_tcpClient.SendTimeout			=	1000;
	}

	private byte[]																SerializeObject											(Object obj)
	{
		byte[]																	serializedData							= null;

		BinaryFormatter															formatter								= new BinaryFormatter();
		MemoryStream															memStream								= new MemoryStream();

		// The whole object graph is serialized into memory first so that its length is known
		// before the length prefix is written.
		formatter.Serialize(memStream, obj);

		serializedData						=	memStream.ToArray();
		memStream.Close();

		return serializedData;
	}

	private object																DeserializeObject										(byte[] toDeserialize)
	{
		object																	deSerializedObject						= null;

		BinaryFormatter															formatter								= new BinaryFormatter();
		// The binder limits which types the formatter may create from incoming bytes.
		formatter.Binder					=	new NetworkMessageBinder();
		MemoryStream															memStream								= new MemoryStream(toDeserialize);
		
		deSerializedObject					=	formatter.Deserialize(memStream);
		memStream.Close();

		return																	deSerializedObject;
	}

	/// <summary>
	/// Lets the formatter build only the protocol's messages and the types they hold: strings, the
	/// variable dictionary, the player state and a sent exception.
	/// </summary>
	private sealed class NetworkMessageBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			// Resolves the requested name and throws SerializationException, which fails the whole
			// receive, for a type that cannot be found or is not allowed.
			Type type = Type.GetType(typeName + ", " + assemblyName);
			if(type == null || !IsMessageType(type))
			{
				throw new SerializationException("Type not allowed in a network message: " + typeName);
			}
			return type;
		}

		private static bool IsMessageType(Type type)
		{
			if(type.IsGenericType)
			{
				// Generic types pass only as Dictionary, KeyValuePair or the framework's default
				// equality comparer, and only when every type argument is string or object, so
				// Dictionary<string, object> passes but Dictionary<string, int> does not.
				Type definition = type.GetGenericTypeDefinition();
				return (definition == typeof(System.Collections.Generic.Dictionary<,>) || definition == typeof(System.Collections.Generic.KeyValuePair<,>) ||
						definition.FullName == "System.Collections.Generic.GenericEqualityComparer`1") &&
						Array.TrueForAll(type.GetGenericArguments(), argument => argument == typeof(string) || argument == typeof(object));
			}
			// Other types pass when they sit in NetworkMessage's own namespace and assembly, are
			// PlayerStatus.PlayerState, derive from Exception, or are the internal
			// ListDictionaryInternal collection.
			return (type.Namespace == typeof(NetworkMessage).Namespace && type.Assembly == typeof(NetworkMessage).Assembly) ||
					type == typeof(PlayerStatus.PlayerState) || typeof(Exception).IsAssignableFrom(type) ||
					type.FullName == "System.Collections.ListDictionaryInternal";
		}
	}

	private void																DebugLogException										(Exception exception)
	{
		// Writes the message, source and stack trace on three lines to the Unity console.
		string																	exceptionString							=	exception.Message + "\n" +
																														exception.Source  + "\n" +
																														exception.StackTrace;
		UnityEngine.Debug.Log(exceptionString);
	}
}
