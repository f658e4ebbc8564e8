using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Thirdpartyapp_launcher.Config;
using Thirdpartyapp_launcher.LogHelper;
using Xunit;

namespace Tests
{
    // LogHelper is static and writes through the global Trace listeners: its tests share one class,
    // so they never run in parallel, and each starts from UnInit.
    public class LogHelperTests
    {
        public LogHelperTests()
        {
            LogHelper.UnInit();
        }

        private static string[] ReadLog(string path)
        {
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        private static string[] LogToFile(Action write)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            LogHelper.Init(path);
            write();
            LogHelper.UnInit();
            return ReadLog(path);
        }

        [Fact]
        public void FileUnderBaseFolderWithVariablesAndNulls()
        {
            Environment.SetEnvironmentVariable("LOGHELPER_TEST", "named");
            string folder = "logs" + Guid.NewGuid().ToString("N");
            LogHelper.Init(Path.Combine(folder, "%LOGHELPER_TEST%.log"));
            LogHelper.Write("a {0} {1}", 1, null);
            LogHelper.Write2Test("x", "y");
            LogHelper.UnInit();

            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder, "named.log");
            Assert.Equal(new[] { "a 1 Null", "[x] y" }, ReadLog(path));
        }

        [Fact]
        public void UnInitStopsUntilNextInitAndFileTruncatesWhileFileAppendAppends()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            LogHelper.Init(path);
            LogHelper.Write("one");
            LogHelper.UnInit();
            LogHelper.Write("lost");
            LogHelper.WriteWithTime("lost");
            LogHelper.Init(path, logDest: LogHelper.LogDest.FileAppend);
            LogHelper.Write("two");
            LogHelper.UnInit();
            Assert.Equal(new[] { "one", "two" }, ReadLog(path));

            LogHelper.Init(path);
            LogHelper.Write("three");
            LogHelper.UnInit();
            Assert.Equal(new[] { "three" }, ReadLog(path));
        }

        [Fact]
        public void EmptyOrInvalidPathWritesNothingAndLeavesInitOpen()
        {
            LogHelper.Init("");
            LogHelper.Write("lost");
            LogHelper.Init("bad\0name.log");
            LogHelper.Write("lost");

            Assert.Equal(new[] { "kept" }, LogToFile(() => LogHelper.Write("kept")));
        }

        [Fact]
        public void ConsoleDebuggerAndNoneDestinations()
        {
            TextWriter original = Console.Out;
            var console = new StringWriter();
            var existing = new StringWriter();
            try
            {
                Console.SetOut(console);
                LogHelper.Init(logDest: LogHelper.LogDest.Console);
                LogHelper.Write("started {0}", 1);
                LogHelper.UnInit();
                LogHelper.Init(logDest: LogHelper.LogDest.None);
                LogHelper.SetForceOutput(true);
                LogHelper.Write("hidden");
                LogHelper.UnInit();

                Trace.Listeners.Add(new TextWriterTraceListener(existing));
                LogHelper.Init(logDest: LogHelper.LogDest.Debugger);
                LogHelper.Write("unforced");
                LogHelper.SetForceOutput(true);
                LogHelper.Write("forced");
                LogHelper.UnInit();
            }
            finally
            {
                Console.SetOut(original);
                Trace.Listeners.Clear();
            }
            Assert.Equal("started 1" + Environment.NewLine, console.ToString());
            // Unforced entries are written in a DEBUG build only: the tests run in Debug and Release.
#if DEBUG
            Assert.Equal("unforced" + Environment.NewLine + "forced" + Environment.NewLine, existing.ToString());
#else
            Assert.Equal("forced" + Environment.NewLine, existing.ToString());
#endif
        }

        [Fact]
        public void TimestampedEntries()
        {
            string[] lines = LogToFile(() =>
            {
                LogHelper.WriteWithTime("a");
                LogHelper.WriteWithTime("b {0}", 2);
                LogHelper.WriteWithDateTime("c");
                LogHelper.WriteWithDateTime("d {0}", 4);
                LogHelper.SetFocceWithDateTime(true);
                LogHelper.Write("e {0}", 5);
            });

            Assert.Matches(@"^\[\d\d:\d\d:\d\d \d{3}\] a$", lines[0]);
            Assert.Matches(@"^\[\d\d:\d\d:\d\d \d{3}\] b 2$", lines[1]);
            string[] texts = { "c", "d 4", "e 5" };
            for (int i = 0; i < 3; i++)
            {
                Match match = Regex.Match(lines[i + 2], @"^\[(.+)\] (.+) $");
                Assert.Equal(texts[i], match.Groups[2].Value);
                Assert.True((DateTime.Now - DateTime.Parse(match.Groups[1].Value)).TotalMinutes < 1);
            }
        }

        [Fact]
        public void EntriesNameTheCaller()
        {
            string[] lines = LogToFile(() =>
            {
                LogHelper.WriteWithMethod();
                LogHelper.WriteWithMethod("info");
                LogHelper.WriteWithMethodResult("Run", 3);
                LogHelper.WriteWithMethodResult("Run", 3, "x={0}", null, 1);
                LogHelper.WriteWithFileInfo("file");
            });

            Assert.Matches(@"\] Tests\.LogHelperTests.*EntriesNameTheCaller.*$", lines[0]);
            Assert.Matches(@"\] Tests\.LogHelperTests.*EntriesNameTheCaller.* \| info$", lines[1]);
            Assert.EndsWith("] Method:Run | result:3", lines[2]);
            Assert.EndsWith("] Method:Run | result:3 | parms:x=Null", lines[3]);
            Assert.Matches(@"\] .*\| Tests\.LogHelperTests.*EntriesNameTheCaller.* \| file $", lines[4]);
        }

        [Fact]
        public void ExceptionsAndConditions()
        {
            string log = string.Join("\n", LogToFile(() =>
            {
                LogHelper.WriteException(null);
                LogHelper.WriteException(new InvalidOperationException("outer", new ArgumentException("inner")), "caption");
                LogHelper.WriteIf(null, "t", "f");
                LogHelper.WriteIf(false, "t", "f");
                LogHelper.WriteIf(true, (object)42);
                LogHelper.WriteIf(false, (object)43);
            }));

            Assert.Matches(@"^\[[^\]]+\] caption\nSystem.InvalidOperationException: outer", log);
            Assert.Equal(2, Regex.Matches(log, "System.ArgumentException: inner").Count);
            Assert.Matches(@"\] Null\n\[[^\]]+\] f\n\[[^\]]+\] 42$", log);
        }

        [Fact]
        public void WriteObjectWritesEachProperty()
        {
            var app = new ThirdPartyApp { AppName = "Editor", AppPath = "/opt/editor" };
            string[] lines = LogToFile(() =>
            {
                LogHelper.WriteObject(null);
                LogHelper.WriteObject(app);
                LogHelper.WriteObject(new List<string>());
            });

            Assert.Equal(new[] { "AppName = Editor", "AppPath = /opt/editor", "AppParameters = Null" }, new[] { lines[0], lines[1], lines[2] });
            Assert.Contains("IsVisible = Visible", lines);
            Assert.Equal(new[] { "Capacity = 0", "Count = 0" }, new[] { lines[lines.Length - 2], lines[lines.Length - 1] });
        }
    }
}
