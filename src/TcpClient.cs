/*
 * Lazily created single wrapper around a framework TCP socket that sends raw bytes or encoded
 * strings to one server. Calls must follow the order SetServerAddress, then ConnectServer, then
 * SendData or ReceiveData. The parsed address and the network stream are assigned only in those
 * earlier calls.
 */
using UE = UnityEngine;
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;

/// <summary>
/// This name hides System.Net.Sockets.TcpClient, so the framework type is always written out in
/// full below.
/// </summary>
public class TcpClient
{
  public const int NET_SEND_DATA_BUFFER_SIZE = 1048576; //1MB
  public const int NET_RECEIVE_DATA_BUFFER_SIZE = 1048576; //1MB

  private static TcpClient _instance;

  private string _serverIP = "192.168.85.137";
  private int _serverPort = 8888;

  private IPAddress _serverIPAddress;
  private NetworkStream _networkStream;
  private System.Net.Sockets.TcpClient _tcpClient;

  private byte[] _sendDataBuffer;
  private byte[] _receiveDataBuffer;

  /// <summary>
  /// Private, so the only instance is the one GetInstance creates. Both 1 MB buffers are allocated
  /// here.
  /// </summary>
  private TcpClient()
  {
    this._sendDataBuffer = new byte[NET_SEND_DATA_BUFFER_SIZE];
    this._receiveDataBuffer = new byte[NET_RECEIVE_DATA_BUFFER_SIZE];
  }

  public static TcpClient GetInstance()
  {
    // Created on the first call; later calls return the same object.
    if (_instance == null)
    {
      _instance = new TcpClient();
    }
    return _instance;
  }

  public void SetServerAddress(String ip, int port)
  {
    this._serverIP = ip;
    this._serverPort = port;
    // The ip must be a numeric address literal, since IPAddress.Parse throws on a host name.
    this._serverIPAddress = IPAddress.Parse(this._serverIP);
  }

  public void ConnectServer()
  {
    UE.Debug.Log("ConnectServer enter");
    this._tcpClient = new System.Net.Sockets.TcpClient();
    // Needs SetServerAddress to have run first, because _serverIPAddress is assigned only there.
    // Connect blocks until it connects or throws.
    this._tcpClient.Connect(this._serverIPAddress, this._serverPort);
    if (this._tcpClient != null && this._tcpClient.Connected)
    {
      UE.Debug.Log("ConnectServer connect succeed");
      this._networkStream = this._tcpClient.GetStream();
    }
    else
    {
      UE.Debug.Log("ConnectServer connect failed");
    }
  }

  public void SendData(byte[] data)
  {
    UE.Debug.Log("SendData enter");
    // Requires a successful ConnectServer, since the stream is assigned only there.
    this._networkStream.Write(data, 0, data.Length);
    this._networkStream.Flush();
		UE.Debug.Log("SendData leave");
  }

  public void SendData(String data)
  {
    // Encoded with the runtime's Encoding.Default, so the server must decode with that same
    // encoding.
    this.SendData(Encoding.Default.GetBytes(data));
  }

  public void ReceiveData()
  {
    UE.Debug.Log("ReceiveData enter");
    byte[] buffer = new byte[100];
    // Reads at most 100 bytes, blocking until some data arrives.
    this._networkStream.Read(buffer, 0, buffer.Length);
    this._networkStream.Flush();

  }

}
