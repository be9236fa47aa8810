/*
 * xUnit tests for the file transfer process. The first launches FileTransferManager.exe under
 * mono, acts as both GM and peer over loopback TCP, and then checks the log for its markers. The
 * second checks that StartArgument accepts only eleven valid values. The third starts a
 * FileTransferManager against a GM port that refuses connections and waits for Terminate. xUnit
 * builds a new class instance per test, so each test gets its own temp log folder.
 */
namespace CALTETIX.Softphone.DataMeeting.FileTransfer.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using CALTETIX.Softphone.DataMeeting.Common;
    using Xunit;

    /// <summary>FileTransferManagerのジョブのテスト</summary>
    public class FileTransferManagerTests
    {
        /// <summary>一時ログフォルダ</summary>
        private readonly string _logFolder = Directory.CreateDirectory(Path.GetTempPath() + Guid.NewGuid()).FullName + "/";

        /// <summary>Program.Mainから起動し、GMとピアの行を受信し、GMの切断で終了する</summary>
        [Fact]
        public void ProgramRunsUntilGmCloses()
        {
            // Port 0 lets the OS choose a free port, which is read back from LocalEndpoint and
            // passed as the GM port argument.
            TcpListener gm = new TcpListener(IPAddress.Loopback, 0);
            gm.Start();
            // Argument order: program for mono, log folder, 3 files, 100000 bytes, level 2, local
            // address, ports 47000–47100, GM address, GM port, SlapID 11, group ID 22.
            Process process = Process.Start(new ProcessStartInfo("mono", String.Format("{0} {1} 3 100000 2 127.0.0.1 47000 47100 127.0.0.1 {2} 11 22",
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FileTransferManager.exe"), _logFolder, ((IPEndPoint)gm.LocalEndpoint).Port)) { UseShellExecute = false });
            // Poll takes microseconds, so this waits up to 15 seconds for a pending connection.
            // AcceptTcpClient then cannot hang if the process never connects.
            Assert.True(gm.Server.Poll(15000000, SelectMode.SelectRead));
            using (TcpClient gmConnection = gm.AcceptTcpClient())
            {
                // The process's first line is "SlapID GroupID port", where hello[2] is the port
                // its peer listener bound.
                string[] hello = new StreamReader(gmConnection.GetStream()).ReadLine().Split(' ');
                Assert.Equal("11 22", hello[0] + " " + hello[1]);
                // A peer line with commandID 7, expected in the log as I_Receive (commandID = 7).
                new StreamWriter(new TcpClient("127.0.0.1", int.Parse(hello[2])).GetStream()) { AutoFlush = true }.WriteLine("7 hi");
                new StreamWriter(gmConnection.GetStream()) { AutoFlush = true }.WriteLine("3 hello");
                // Gives the process time to handle both lines before leaving the using block
                // closes the GM connection, which should end the process.
                Thread.Sleep(1000);
            }
            // Waits up to 15 seconds for the process to exit after the GM side closes.
            Assert.True(process.WaitForExit(15000));
            string log = File.ReadAllText(_logFolder + "FileTransferManager.log");
            foreach (string expected in new[] { "開始▼▼▼", "I_FileTransferManager_Boot", "I_Receive (commandID = 7)", "I_GMReceive (commandID = 3)", "終了▲▲▲" })
            {
                Assert.Contains(expected, log);
            }
        }

        /// <summary>11個の正しい引数だけを受け付ける</summary>
        [Fact]
        public void StartArgumentAcceptsOnlyElevenValidArguments()
        {
            // Same positional order as the command line, with every numeric slot valid.
            string line = "/log/ 3 100000 2 127.0.0.1 6000 6010 127.0.0.2 5000 11 22";
            string[] args = line.Split(' ');
            StartArgument a = new StartArgument();
            Assert.True(a.GetStartArgument(args));
            // Joining the properties back in order must reproduce the input, so a value stored in
            // the wrong property fails the test.
            Assert.Equal(line, String.Join(" ", a.LogFilePath, a.LogCount, a.LogSize, a.LogLevel, a.LocalAddress,
                a.LocalPortMin, a.LocalPortMax, a.GmIPAddress, a.GmPort, a.SlapID, a.GroupID));
            // Ten null elements fail on the count alone.
            Assert.False(a.GetStartArgument(new string[10]));
            // Index 9 is SlapID, so this array has the right count but one value that does not
            // parse.
            args[9] = "x";
            Assert.False(a.GetStartArgument(args));
        }

        /// <summary>GMへ接続できなければエラーコードをログに出し、接続断を通知する</summary>
        [Fact]
        public void UnreachableGmLogsErrorAndTerminates()
        {
            ManualResetEvent terminated = new ManualResetEvent(false);
            FileTransferManager server = new FileTransferManager(_logFolder + "error");
            server.LogLevel = 2;
            server.LocalAddress = "127.0.0.1";
            // Min equals Max, so a bind failure on 47200 is not retried on another port.
            server.LocalPortMin = server.LocalPortMax = 47200;
            server.Terminate += (sender, e) => terminated.Set();
            // Nothing listens on loopback port 1, so the connect is expected to be refused. 10061
            // is the Winsock connection-refused code.
            server.Start("127.0.0.1", 1, 11, 22);
            Assert.True(terminated.WaitOne(10000));
            // Disposes the sockets before the log file is read.
            server.Dispose();
            Assert.Contains("I_FileTransferManager_Error (【エラー通知】)(errorCode = 10061)", File.ReadAllText(_logFolder + "error.log"));
        }
    }
}
