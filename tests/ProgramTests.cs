/*
 * Each test calls Run, which starts the entry point on its own STA thread while a WinForms timer
 * closes every new window and records its text, and often wraps that call in Added, which returns
 * only the text appended to the day's log or the outbox. Arguments follow the order message flag,
 * name, host, log flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace NetUtil.Tests
{
    // Runs NetUtil's entry point with its arguments, as the program is started, closing and recording
    // each window: a message box's text, else the form's name. One class: the runs share the screen,
    // the day's log and the outbox.
    public class ProgramTests
    {
        /// <summary>
        /// Computed once when the class loads, so every test uses the same file, named by the date
        /// as eight digits.
        /// </summary>
        static readonly String LogFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "サーバーが落ちてないか自動的に監視", "Log", DateTime.Now.ToString("yyyyMMdd") + "LogFile.txt");

        static List<String> Run(params String[] args)
        {
            var seen = new List<String>();
            var closed = new HashSet<Form>();
            Exception error = null;
            // A separate thread lets Join bound a run that never returns.
            var thread = new Thread(() =>
            {
                // The timer is created on this thread, so Tick runs there and only while Main
                // pumps messages, for example inside a message box.
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    // HashSet.Add returns false for a form already recorded, so a form still
                    // closing is not recorded twice; ToArray lets Close change OpenForms safely.
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(closed.Add).ToArray())
                    {
                        // Only forms with a private msgbox_text field count as message boxes.
                        FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        seen.Add(text == null ? form.Name : (String)text.GetValue(form));
                        form.Close();
                    }
                };
                timer.Start();
                // The args array is one element of the parameter array, matching Main(String[]).
                try { typeof(frmMain).Assembly.EntryPoint.Invoke(null, new object[] { args }); }
                catch (Exception ex) { error = ex; }
                timer.Dispose();
            });
            // Windows Forms needs a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "NetUtil did not end");
            Assert.Null(error);
            return seen;
        }

        // What the run adds to the file at path, read as code page 932.
        static String Added(String path, Action run)
        {
            // A missing file reads as empty, so its first write counts as added text.
            Func<String> read = () => File.Exists(path) ? File.ReadAllText(path, Encoding.GetEncoding(932)) : "";
            String before = read();
            run();
            String after = read();
            // Fails if a run rewrote earlier text instead of appending.
            Assert.StartsWith(before, after);
            return after.Substring(before.Length);
        }

        const String Time = @"^\d{4}年\d{1,2}月\d{1,2}日 \d{1,2}:\d{1,2}:\d{1,2} ";

        [Fact]
        public void AnsweringHostWithMessageFlagShowsSuccess()
        {
            // Flag "1" with log flag "0" shows the box and logs nothing; the bar is padded with
            // full-width spaces.
            Assert.Equal("", Added(LogFile, () => Assert.Equal(
                new[] { "taro　|　127.0.0.1のサーバーへの接続は、成功しました。", "frmMain" }, Run("1", "taro", "127.0.0.1", "0"))));
        }

        [Fact]
        public void AnsweringHostWithLogOutLogsSuccess()
        {
            String line = Added(LogFile, () => Assert.Equal(new[] { "frmMain" }, Run("0", "taro", "127.0.0.1", "1")));
            // The trailing $ requires the success line to be the last text appended.
            Assert.Matches(Time + @"\[成功\] taro \| 127\.0\.0\.1\r\n$", line);
        }

        [Fact]
        public void LogNeedsMessageFlagZeroAndLogOutOne()
        {
            Assert.Equal("", Added(LogFile, () =>
            {
                // Count 2 means a message box plus frmMain.
                Assert.Equal(2, Run("1", "taro", "127.0.0.1", "1").Count);
                Assert.Equal(new[] { "frmMain" }, Run("0", "taro", "127.0.0.1", "0"));
            }));
        }

        [Fact]
        public void MissingArgumentsShowUnknownError()
        {
            List<String> seen = Run();
            Assert.StartsWith("原因不明のエラーが発生しました。", seen[0]);
            Assert.Equal(new[] { "frmMain" }, seen.Skip(1));
        }

        [Fact]
        public void HostThatNeverAnswersSendsMailAndLogsFailure()
        {
            String mail = null;
            // A .invalid name never resolves, so the ping fails.
            String line = Added(LogFile, () => mail = Added("ServerCheck.outbox", () => Assert.Equal(
                new[] { "taro　|　down.invalidのアドレスのサーバーは、落ちている可能性があります。", "frmMain" }, Run("0", "taro", "down.invalid", "1"))));
            // The mail uses bare \n line breaks, unlike the log's \r\n.
            Assert.Matches(@"^Subject: .*down\.invalid\n\n.*down\.invalid\n\n$", mail);
            Assert.Matches(Time + @"\[失敗\] taro \| down\.invalid\r\n$", line);
        }
    }
}
