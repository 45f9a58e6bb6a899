/*
 * Holds one TCP connection to the Extron device. TryToConnect reads the address and port from
 * ExtronDeviceConfiguration and connects synchronously, logging a failed connect. Send writes each
 * message over that socket as a length byte followed by the message bytes. OnApplicationQuit
 * closes the socket.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

namespace Ellarel.Videoconference
{
    [RequireComponent(typeof(ExtronDeviceConfiguration))]
    public class TelnetControl : MonoBehaviour
    {
        private string ipAddress;
        private int port;
        private Socket m_Socket;

        private void Awake()
        {
            
        }

        public void TryToConnect()
        {
            var config = GetComponent<ExtronDeviceConfiguration>();
            this.ipAddress = config.IpAddress;
            this.port = config.Port;

            m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // IPAddress.Parse runs before the try, so a malformed address throws FormatException
            // to the caller instead of being logged.
            IPAddress serverAddr = IPAddress.Parse(this.ipAddress);
            IPEndPoint endPoing = new IPEndPoint(serverAddr, this.port);
            try
            {
                // Connect blocks the calling thread until the TCP handshake completes or fails.
                m_Socket.Connect(endPoing);
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("Cannot connect to extron on address {0}. Nested problem:\n{1}", this.ipAddress + ":" + this.port, e.Message));
            }
        }

        void OnApplicationQuit()
        {
            if (m_Socket != null)
            {
                // After Close, the null reference makes Send report that there is no connection.
                m_Socket.Close();
                m_Socket = null;
            }
        }

        public void Send(string msgData) 
        {
            // The socket is null before TryToConnect has run and after OnApplicationQuit.
            if (m_Socket == null)
            {
                Debug.LogError(string.Format("Can't send command {0} to {1}. Nested problem:\n{2}", msgData, this.ipAddress + ":" + this.port, "There's no connection!"));
                return;
            }

            Debug.Log(string.Format("Sending command {0} to {1}", msgData, this.ipAddress + ":" + this.port));
            
            // Each message is framed as one byte holding the UTF-8 byte count, followed by the
            // bytes themselves. "é" counts as two bytes, so "é1" is sent with length 3.
            var converter = new System.Text.UTF8Encoding();
            byte[] msg = converter.GetBytes(msgData);
            byte[] len = new byte[1];
            len[0] = (byte)msg.Length;

            try
            {
                // The length byte and the body go out in two Send calls on the same stream, so the
                // receiver sees them in this order.
                m_Socket.Send(len);
                m_Socket.Send(msg);
            }
            catch (System.Exception e)
            {
                Debug.LogError(string.Format("Sending command {0} to {1} failed. Nested problem:\n{2}", msgData, this.ipAddress + ":" + this.port, e.Message));
                return;
            }
        }
    }
}
