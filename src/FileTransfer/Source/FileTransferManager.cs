/*
 * Runs an RtcApSdkServer subclass whose shown handlers only write to the log: boot and error
 * notifications, and the command ID of each received message, with the received bytes left unread.
 * It keeps its own LoggingNet writer on the same log file name given to the base server. The
 * LogLevel and LogFunctionName overrides pass each new value to that writer before storing it in
 * the base, so both stay in step. The constructor creates the writer and wires the Boot and Error
 * events; the form then sets properties and calls Start.
 */
namespace CALTETIX.Softphone.DataMeeting.FileTransfer
{
    using System;

    using CALTETIX.Rtc.RtcApSdk;
    using CALTETIX.Rtc.RtcLoggingNet;

    /// <summary>
    /// FileTransferManagerのサーバクラスです。
    /// </summary>
    public class FileTransferManager : RtcApSdkServer
    {
        /// <summary>
        /// ログ出力オブジェクト
        /// </summary>
        private LoggingNet _loggingNet;

        /// <summary>
        /// ログレベル
        /// </summary>
        public override int LogLevel
        {
            get
            {
                return base.LogLevel;
            }
            set
            {
                // The local writer gets the level too, so its Debug output follows whatever level
                // the server is given; the form sets this right after construction.
                _loggingNet.SetoutLevel(value);
                base.LogLevel = value;
            }
        }

        /// <summary>
        /// ログ出力に表示するメソッド名
        /// </summary>
        public override string LogFunctionName
        {
            get
            {
                return base.LogFunctionName;
            }
            set
            {
                // The function name shown in the local writer's entries is replaced as well,
                // overriding the one set in the constructor.
                _loggingNet.SetfunctionName(value);
                base.LogFunctionName = value;
            }
        }

        /// <summary>
        /// FileTransferManagerコンストラクタ
        /// </summary>
        /// <param name="logFileName">logファイル名</param>
        public FileTransferManager(string logFileName): base(logFileName)
        {
            // サーバ起動完了通知
            base.Boot += new ServerBootEventHandler(FileTransferManager_Boot);
            // サーバエラー通知
            base.Error += new ServerErrorEventHandler(FileTransferManager_Error);

            // loggingNetを追加する
            _loggingNet = new LoggingNet(logFileName);
            // Tags entries from this writer with this class's file name and a default function
            // name until LogFunctionName is set.
            _loggingNet.SetfileName("FileTransferManager.cs");
            _loggingNet.SetfunctionName("FileTransferManager");
        }

        #region アプリから見えるイベント実装
        /// <summary>
        /// サーバ起動完了通知
        /// </summary>
        /// <param name="sender">サーバインスタンス*固定</param>
        /// <param name="e">起動完了通知*固定</param>
        private void FileTransferManager_Boot(object sender, EventArgs e)
        {
            // The I_ and O_ prefixed lines bracket entry and exit of each handler in the log.
            _loggingNet.Debug("I_FileTransferManager_Boot (【起動完了通知】)");

            _loggingNet.Debug("O_FileTransferManager_Boot");
        }

        /// <summary>
        /// サーバエラー通知
        /// </summary>
        /// <param name="sender">サーバインスタンス*固定</param>
        /// <param name="e">エラー通知*固定</param>
        private void FileTransferManager_Error(object sender, ServerErrorEventArgs e)
        {
            // Only the error code from the event data is recorded; nothing else reacts to the
            // error here.
            _loggingNet.Debug("I_FileTransferManager_Error (【エラー通知】)" +String.Format("(errorCode = {0})", e.ErrorCode));

            _loggingNet.Debug("O_FileTransferManager_Error");
        }
        #endregion

        #region ApAdapterのメッセージ受信(コールバック)

        /// <summary>
        /// GM_Receive
        /// </summary>
        /// <param name="commandID">コマンドID</param>
        /// <param name="receiveData">受信データ</param>
        protected override void GMReceive(int commandID, byte[] receiveData)
        {
            // receiveData is not read; only the command ID reaches the log.
            _loggingNet.Debug("I_GMReceive " + String.Format("(commandID = {0})", commandID));

            _loggingNet.Debug("O_GMReceive");
        }

        /// <summary>
        /// Receive
        /// </summary>
        /// <param name="commandID">コマンドID</param>
        /// <param name="receiveData">受信データ</param>
        protected override void Receive(int commandID, byte[] receiveData)
        {
            _loggingNet.Debug("I_Receive " + String.Format("(commandID = {0})", commandID));

            _loggingNet.Debug("O_Receive");
        }
        #endregion
    }
}
