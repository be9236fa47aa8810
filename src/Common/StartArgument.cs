/*
 * Parses the process command line into eleven positional settings: log location and limits, local
 * address and port range, GM address and port, SlapID and group ID. The parameterless overload
 * drops the executable path and hands the rest to the array overload, which tests call directly.
 * Properties are written only after every check passes, so a call that returns false leaves the
 * values from any earlier successful call in place.
 */
namespace CALTETIX.Softphone.DataMeeting.Common
{
    using System;
    using System.Linq;

    /// <summary>
    /// プロセスの起動引数
    /// </summary>
    public class StartArgument
    {
        /// <summary>ログ出力フォルダ(区切り文字で終わる)</summary>
        public string LogFilePath { get; private set; }
        /// <summary>ログファイル数</summary>
        public int LogCount { get; private set; }
        /// <summary>ログファイルサイズ(バイト)</summary>
        public int LogSize { get; private set; }
        /// <summary>ログレベル</summary>
        public int LogLevel { get; private set; }
        /// <summary>自アドレス</summary>
        public string LocalAddress { get; private set; }
        /// <summary>自ポート下限</summary>
        public int LocalPortMin { get; private set; }
        /// <summary>自ポート上限</summary>
        public int LocalPortMax { get; private set; }
        /// <summary>GMのIPアドレス</summary>
        public string GmIPAddress { get; private set; }
        /// <summary>GMのポート</summary>
        public int GmPort { get; private set; }
        /// <summary>SlapID</summary>
        public int SlapID { get; private set; }
        /// <summary>グループID</summary>
        public int GroupID { get; private set; }

        /// <summary>
        /// コマンドラインから起動引数を取得する
        /// </summary>
        /// <returns>取得できた場合 true</returns>
        public bool GetStartArgument()
        {
            // Element 0 of GetCommandLineArgs is the program itself, so Skip(1) makes args[0] the
            // first user argument.
            return GetStartArgument(Environment.GetCommandLineArgs().Skip(1).ToArray());
        }

        /// <summary>
        /// 引数配列から起動引数を取得する
        /// </summary>
        /// <param name="args">11個の位置引数</param>
        /// <returns>個数と数値が正しい場合 true</returns>
        internal bool GetStartArgument(string[] args)
        {
            // Slots line up with args positions. Slots 0, 4 and 7 stay zero and are never read,
            // because those arguments are kept as strings.
            int[] value = new int[11];
            // The length test runs first and || short-circuits, so args[10] is never indexed out
            // of range. Any stops at the first index that fails to parse. For example, "x" at
            // index 9 or a null element makes TryParse false. A null array throws on Length.
            if (args.Length != 11 || new[] { 1, 2, 3, 5, 6, 8, 9, 10 }.Any(i => !int.TryParse(args[i], out value[i])))
            {
                return false;
            }
            // The string arguments at 0, 4 and 7 are stored exactly as given, with no format
            // check.
            LogFilePath = args[0];
            LogCount = value[1];
            LogSize = value[2];
            LogLevel = value[3];
            LocalAddress = args[4];
            LocalPortMin = value[5];
            LocalPortMax = value[6];
            GmIPAddress = args[7];
            GmPort = value[8];
            SlapID = value[9];
            GroupID = value[10];
            return true;
        }
    }
}
