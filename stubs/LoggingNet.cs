// 製造元のログ出力ライブラリ CALTETIX.Rtc.RtcLoggingNet の代替スタブ
namespace CALTETIX.Rtc.RtcLoggingNet
{
    using System;
    using System.IO;

    /// <summary>
    /// ログ出力クラス(ログ名 + ".log" に1行ずつ追記する)
    /// </summary>
    public class LoggingNet
    {
        /// <summary>全インスタンス共通のロック</summary>
        private static readonly object _lock = new object();
        /// <summary>ログファイルパス</summary>
        private readonly string _path;
        /// <summary>出力レベル</summary>
        private int _outLevel = 1;
        /// <summary>ファイルサイズ上限(バイト、全インスタンス共通)</summary>
        private static int _fileSizeMax = int.MaxValue;
        /// <summary>ファイル数上限(全インスタンス共通)</summary>
        private static int _fileCountMax = 1;
        /// <summary>ファイル名</summary>
        private string _fileName;
        /// <summary>メソッド名</summary>
        private string _functionName;

        /// <summary>コンストラクタ</summary>
        public LoggingNet(string logName)
        {
            _path = logName + ".log";
        }

        /// <summary>出力レベルを設定する</summary>
        public void SetoutLevel(int level) { _outLevel = level; }
        /// <summary>ファイルサイズ上限を設定する</summary>
        public void SetfileSizeMax(int size) { _fileSizeMax = size; }
        /// <summary>ファイル数上限を設定する</summary>
        public void SetfileCountMax(int count) { _fileCountMax = count; }
        /// <summary>ファイル名を設定する</summary>
        public void SetfileName(string name) { _fileName = name; }
        /// <summary>メソッド名を設定する</summary>
        public void SetfunctionName(string name) { _functionName = name; }
        /// <summary>レベル1のログを出力する</summary>
        public void Information(string message) { Write(1, message); }
        /// <summary>レベル2のログを出力する</summary>
        public void Debug(string message) { Write(2, message); }

        /// <summary>
        /// 出力レベル以下なら追記する(上限サイズのファイルは .1, .2 … へ移す)
        /// </summary>
        private void Write(int level, string message)
        {
            string Name(int number) => number == 0 ? _path : _path + "." + number;
            if (level > _outLevel)
            {
                return;
            }
            lock (_lock)
            {
                if (File.Exists(_path) && new FileInfo(_path).Length >= _fileSizeMax)
                {
                    File.Delete(Name(_fileCountMax - 1));
                    for (int i = _fileCountMax - 1; i > 0; i--)
                    {
                        if (File.Exists(Name(i - 1)))
                        {
                            File.Move(Name(i - 1), Name(i));
                        }
                    }
                }
                File.AppendAllText(_path, String.Format("{0:yyyy/MM/dd HH:mm:ss.fff} {1} {2} {3} {4}\n",
                    DateTime.Now, level, _fileName, _functionName, message));
            }
        }
    }
}
