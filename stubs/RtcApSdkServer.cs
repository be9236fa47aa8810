// 製造元のRTCアプリケーションSDK(RtcApSdk)の代替スタブ(TCPの行で通信する)
namespace CALTETIX.Rtc.RtcApSdk
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;

    /// <summary>起動完了通知のハンドラ</summary>
    public delegate void ServerBootEventHandler(object sender, EventArgs e);
    /// <summary>エラー通知のハンドラ</summary>
    public delegate void ServerErrorEventHandler(object sender, ServerErrorEventArgs e);
    /// <summary>接続断通知のハンドラ</summary>
    public delegate void ServerTerminateEventHandler(object sender, EventArgs e);

    /// <summary>エラー通知のデータ</summary>
    public class ServerErrorEventArgs : EventArgs
    {
        /// <summary>ソケットのエラーコード</summary>
        public int ErrorCode { get; set; }
    }

    /// <summary>
    /// RTCアプリケーションサーバ(GMとピアから "commandID data" の行を受信する)
    /// </summary>
    public class RtcApSdkServer : IDisposable
    {
        /// <summary>ピアの待ち受け</summary>
        private TcpListener _listener;
        /// <summary>GMとの接続</summary>
        private TcpClient _gm;

        /// <summary>コンストラクタ</summary>
        public RtcApSdkServer(string logFileName)
        {
        }

        /// <summary>ログレベル</summary>
        public virtual int LogLevel { get; set; }
        /// <summary>ログ出力に表示するメソッド名</summary>
        public virtual string LogFunctionName { get; set; }
        /// <summary>待ち受けアドレス</summary>
        public string LocalAddress { get; set; }
        /// <summary>待ち受けポート下限</summary>
        public int LocalPortMin { get; set; }
        /// <summary>待ち受けポート上限</summary>
        public int LocalPortMax { get; set; }
        /// <summary>起動完了通知</summary>
        public event ServerBootEventHandler Boot;
        /// <summary>エラー通知</summary>
        public event ServerErrorEventHandler Error;
        /// <summary>接続断通知</summary>
        public event ServerTerminateEventHandler Terminate;

        /// <summary>
        /// 別スレッドで待ち受け、GMへ接続して "SlapID GroupID port" を送り、起動完了を通知する
        /// </summary>
        public void Start(string gmIPAddress, int gmPort, int slapID, int groupID)
        {
            Run(() =>
            {
                try
                {
                    for (int port = LocalPortMin; _listener == null; port++)
                    {
                        try
                        {
                            _listener = new TcpListener(IPAddress.Parse(LocalAddress), port);
                            _listener.Start();
                        }
                        catch (SocketException) when (port < LocalPortMax)
                        {
                            _listener = null;
                        }
                    }
                    _gm = new TcpClient(gmIPAddress, gmPort);
                    new StreamWriter(_gm.GetStream()) { AutoFlush = true }.WriteLine(slapID + " " + groupID + " " + ((IPEndPoint)_listener.LocalEndpoint).Port);
                }
                catch (SocketException e)
                {
                    Error?.Invoke(this, new ServerErrorEventArgs { ErrorCode = e.ErrorCode });
                    Terminate?.Invoke(this, EventArgs.Empty);
                    return;
                }
                Boot?.Invoke(this, EventArgs.Empty);
                Run(Accept);
                ReadLines(_gm, GMReceive);
                Terminate?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>GMからの受信</summary>
        protected virtual void GMReceive(int commandID, byte[] receiveData)
        {
        }

        /// <summary>ピアからの受信</summary>
        protected virtual void Receive(int commandID, byte[] receiveData)
        {
        }

        /// <summary>ソケットを閉じる</summary>
        public void Dispose()
        {
            _listener?.Stop();
            _gm?.Close();
        }

        /// <summary>ピアの接続を受け付け、それぞれ別スレッドで読む</summary>
        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient peer = _listener.AcceptTcpClient();
                    Run(() => ReadLines(peer, Receive));
                }
            }
            catch
            {
            }
        }

        /// <summary>接続が閉じるまで行を読み、受信メソッドへ渡す</summary>
        private static void ReadLines(TcpClient client, Action<int, byte[]> receive)
        {
            try
            {
                StreamReader reader = new StreamReader(client.GetStream());
                for (string line; (line = reader.ReadLine()) != null;)
                {
                    string[] parts = line.Split(new[] { ' ' }, 2);
                    if (int.TryParse(parts[0], out int commandID))
                    {
                        receive(commandID, Encoding.UTF8.GetBytes(parts.Length > 1 ? parts[1] : ""));
                    }
                }
            }
            catch
            {
            }
            client.Close();
        }

        /// <summary>バックグラウンドスレッドで実行する</summary>
        private static void Run(ThreadStart start)
        {
            new Thread(start) { IsBackground = true }.Start();
        }
    }
}
