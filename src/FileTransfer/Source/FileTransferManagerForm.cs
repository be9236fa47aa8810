/*
 * Hosts the file-transfer server inside a form with zero client size that is not shown in the
 * taskbar, so the process has a message loop. The constructor sets up a rotating log from the
 * start arguments, creates the server on the same log path, configures it, subscribes to Terminate
 * and then starts it. When the server raises Terminate, the handler disposes the server and closes
 * the form, which ends the process.
 */
namespace CALTETIX.Softphone.DataMeeting.FileTransfer
{
    using System;
    using System.Windows.Forms;
    using CALTETIX.Softphone.DataMeeting.Common;

    using CALTETIX.Rtc.RtcLoggingNet;

    /// <summary>
    /// FileTransferManager主クラス
    /// </summary>
    public class FileTransferManagerForm : InvisibleForm
    {
        /// <summary>
        /// ログファイル名
        /// </summary>
        private const string LOG_FILENAME = "FileTransferManager";

        /// <summary>
        /// データ伝送管理部。
        /// </summary>
        private FileTransferManager fileTransferManager = null;

        /// <summary>
        /// ログ出力オブジェクト
        /// </summary>
        private LoggingNet _loggingNet;

        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FileTransferManagerForm(StartArgument startArgument)
        {
            // The path is plain concatenation with no separator added, so LogFilePath "C:\log\"
            // gives "C:\log\FileTransferManager"; LogFilePath must end with a separator.
            _loggingNet = new LoggingNet(startArgument.LogFilePath + LOG_FILENAME);
            _loggingNet.SetfileCountMax(startArgument.LogCount);
            _loggingNet.SetfileSizeMax(startArgument.LogSize);

            _loggingNet.Information("FileTransferManagerForm (▼▼▼FileTransferManager開始▼▼▼)");
            InitializeComponent();

            // データ伝送管理部の初期化。
            fileTransferManager = new FileTransferManager(startArgument.LogFilePath + LOG_FILENAME);
            // Level, local address and the LocalPortMin–LocalPortMax range are all set before
            // Start is called.
            fileTransferManager.LogLevel = startArgument.LogLevel;
            fileTransferManager.LocalAddress = startArgument.LocalAddress;
            fileTransferManager.LocalPortMin = startArgument.LocalPortMin;
            fileTransferManager.LocalPortMax = startArgument.LocalPortMax;

            // Subscribed before Start, so a Terminate raised during startup still reaches the
            // handler.
            fileTransferManager.Terminate += new CALTETIX.Rtc.RtcApSdk.ServerTerminateEventHandler(fileTransferManager_Terminate);

            //ファイル転送部の起動。
            fileTransferManager.Start(startArgument.GmIPAddress, startArgument.GmPort, startArgument.SlapID, startArgument.GroupID);
        }

        /// <summary>
        /// RtcApSdkServerから接続断要求が発生した場合のハンドラ
        /// </summary>
        /// <param name="sender">イベントのソース</param>
        /// <param name="e">イベント データ</param>
        private void fileTransferManager_Terminate(object sender, EventArgs e)
        {
            // The server is disposed before the form closes.
            fileTransferManager.Dispose();
            // Terminate may arrive off the UI thread; Close is then queued with BeginInvoke
            // instead of being called directly.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(this.Close));
            }
            else
            {
                this.Close();
            }
            // When BeginInvoke was used, this end marker can be written before the form has
            // actually closed.
            _loggingNet.Information("FileTransferManagerForm (▲▲▲FileTransferManager終了▲▲▲)");
        }

        /// <summary>
        /// リソースを破棄する
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。
        /// このメソッドの内容をコード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FileTransferManagerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(0, 0);
            this.Name = "FileTransferManagerForm";
            this.ShowInTaskbar = false;
            this.Text = "Form1";
            this.ResumeLayout(false);
        }
    }
}
