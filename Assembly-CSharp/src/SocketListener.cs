/*
 * Keeps a TCP client connection to a configured host and exchanges zero-terminated text messages.
 * Awake connects, and Update retries every 60 frames while disconnected. Once connected, Update
 * polls the socket, buffers incoming bytes and forwards each complete message to target through
 * SendMessage("OnDataReceived"). Send writes one byte per character plus a terminating zero.
 * Status text sits in the static networkStatus and is logged through BrowserCom.Log.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Net;
using System.Net.Sockets;

public class SocketListener : MonoBehaviour
{
  public const int kPort = 2229;
  public string m_IPAdress = "203.0.113.10";
  public static string networkStatus = "";

  public GameObject target;

  public string hostAddress = "";
  public bool useSocket = true;
  public bool useSettingsSystem = false; // set to false to use hardcoded IP addr

  /// <summary>
  /// Set in Awake; the static Send and ReConnect reach the instance through it.
  /// </summary>
  private static SocketListener singleton;
  private Socket m_Socket;
  /// <summary>
  /// Holds received bytes not yet ended by a zero, carried across frames.
  /// </summary>
  private ArrayList m_ByteBuffer = new ArrayList();
  private int connectionFrameCounter;
  private int connectionAttempts;
  public static bool isConnected;

	/* Console logger */
	public static void logMessage(string msg) {
    string tStamp = DateTime.Now.ToString("yyMMdd' 'HH'.'mm':'ss':'fffffff");
    BrowserCom.Log(tStamp + ": SocketListener@" + kPort + ": " + msg);
	}

  private void Awake()
  {
    singleton = this;
    connectionAttempts = 0;

    if(!useSocket) {
      networkStatus = "Disabled";
      logMessage(networkStatus);
      return;
    }

    // Takes the "hostIP" entry from settings.txt in place of the inspector address.
    if(useSettingsSystem) m_IPAdress = Settings.Load("hostIP");

    logMessage("Attempting connection to IP: " + m_IPAdress + " : " + kPort);
    networkStatus = "Connecting...";
    OnConnect();
  }

  private void OnConnect()
  {
    if (m_Socket != null) m_Socket.Close();
    // Each attempt gets a fresh socket; Connect blocks until it succeeds or fails, and a failure
    // only updates the status.
    m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
    IPAddress ip = IPAddress.Parse(m_IPAdress);
    IPEndPoint remoteEP = new IPEndPoint(ip,kPort);

    try
    {
      m_Socket.Connect(remoteEP);
    }
    catch
    {
        networkStatus = "Connection refused. (" + connectionAttempts + ")";
        logMessage(networkStatus);
    }
  }

  // reconnect while retaining settings
  public static void ReConnect()
  {
    if(!singleton.useSocket)
    {
      return;
    }

    networkStatus = "Re-Connecting...";
    singleton.OnConnect();
  }

  // send message to socket
  public static void Send(string data) {
    if(!singleton) return; // no connection established yet
    if(!singleton.useSocket) return;
    if(!singleton.m_Socket.Connected) return;
    
    // One byte per character keeps only the low 8 bits of each char; the extra last byte stays
    // zero and ends the message for the receiver.
    byte[] buf = new byte[data.Length + 1];
    
    for(int i=0; i<data.Length; i++) 
    { 
        buf[i] = (byte) data[i]; 
        buf[data.Length] = 0; 
    }
    
    try
    {
        singleton.m_Socket.Send(buf);
    }
    catch
    {
        networkStatus = "Network Down - Message(" + data +") was not sent!";
        logMessage(networkStatus);
    }
  }

  private void Update()
  {
      if(!singleton.useSocket)
      {
        return;
      }

      if(!singleton.m_Socket.Connected) {
        isConnected = false;
        connectionFrameCounter++;

        // With one call per frame, this retries about once a second at 60 fps.
        if(connectionFrameCounter % 60 == 0)
        {
          connectionFrameCounter = 0;
          connectionAttempts++;
          singleton.OnConnect();
        }

        return;

      } else {
        connectionAttempts = 0;
        connectionFrameCounter = 0;
        networkStatus = "Connected to " + m_IPAdress + " : " + kPort;
        // Logs the status only on the change from disconnected to connected.
        if(!isConnected && singleton.m_Socket.Connected) {
          logMessage(networkStatus);
        }
        isConnected = true;
      }

      ArrayList sockets = new ArrayList();
      sockets.Add(m_Socket);
      // A 10-microsecond timeout keeps Select from waiting. It leaves the socket in the list only
      // when it is readable, so Receive below does not block.
      Socket.Select(sockets, null, null, 10);

      foreach(Socket socket in sockets)
      {
          byte [] data = new byte[8000];

          try {
            int read = socket.Receive(data);
            // Nothing read means the host closed the connection; closed here, it is retried in Update.
            if (read == 0) socket.Close();
            for (int i=0; i<read; i++)
              m_ByteBuffer.Add(data[i]);
          }
          catch
          {
              networkStatus = "Network Down";
              logMessage(networkStatus);
          }
      }

      // Process all data in the buffer.
      while (true)
      {
        // Is there a zero byte
        int index = m_ByteBuffer.IndexOf((byte)0);
        // A trailing partial message stays in the buffer until its zero arrives in a later frame.
        if (index == -1)
          break;

        // Convert it to a C# string
        char [] chars = new char[index];
        for (int i=0; i<index; ++i) {
          byte b = (byte)m_ByteBuffer[i];
          chars[i] = (char)b;
        }
        // Buffered bytes "A:1",0,"B" give index 3: "A:1" is sent, four bytes are removed and "B"
        // waits.
        m_ByteBuffer.RemoveRange(0, index + 1);
        string s = new string(chars);

        // We have received a command.
        if (target) {
            target.SendMessage("OnDataReceived", s);
        }
      }
  }

  void OnApplicationQuit() {
    Cleanup();
  }
  
  /// <summary>
  /// Also closes the socket if the object is finalized without a quit event.
  /// </summary>
  ~SocketListener() {
    Cleanup();
  }
  
  void Cleanup() {
      if (m_Socket != null)
        m_Socket.Close();
      m_Socket = null;
  }

  private string GetIpAddressFromDNS(string hostString) {
    try
    {
      IPHostEntry host = Dns.GetHostByName(hostString);
      logMessage("Host name : " + host.HostName);
      if (host.AddressList.Length >= 1)
      {
        logMessage("using IP address : " + host.AddressList[0].ToString());
        return host.AddressList[0].ToString();
      }
      else
      {
        logMessage("No IP avalable, using : " + m_IPAdress);
        return m_IPAdress;
      }
    }
    catch
    {
      logMessage("Exception. Using IP : " + m_IPAdress);
      return m_IPAdress;
    }
  }

}
