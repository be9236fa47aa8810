/*
 * Checks the start arguments and, if they cannot be read, shows an error box and exits; otherwise
 * it runs the hidden host form's message loop.
 */
namespace CALTETIX.Softphone.DataMeeting.FileTransfer
{
    using System;
    using System.Windows.Forms;
    using CALTETIX.Softphone.DataMeeting.Common;

    /// <summary>
    /// プロセスのエントリポイントとなるクラス
    /// </summary>
    static class Program
    {
        /// <summary>
        /// FileTransferManagerプロセスのエントリポイント
        /// </summary>
        [STAThread]
        static void Main()
        {
            StartArgument startArgument = new StartArgument();

            if (false == startArgument.GetStartArgument())
            {
                System.Windows.Forms.MessageBox.Show("引数の記述が正しくありません。\n" +
                    "ファイルが壊れているか、バージョンの不一致が考えられます。", "FileTransferManagerError");
                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Returns once the form closes, which happens after the server raises Terminate.
            Application.Run(new FileTransferManagerForm(startArgument));
        }
    }
}
