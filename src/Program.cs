/*
 * Pings a host given on the command line, reports the outcome, optionally appends a daily log line
 * and then opens the main form. Main reads four positional arguments: a message flag, a user name,
 * the host and a log switch. If every ping fails, it passes the host's Shift-JIS bytes to the
 * native SendMail export and shows a warning. Whatever happens, including any exception, the
 * finally block starts frmMain.
 */
using System;
using System.Text;
using System.Windows.Forms;
using CommonUtil;

namespace NetUtil
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                Boolean ret = false;
                String UserName = "";
                String HostAdr = "";
                int MsgFlag = 0;
                int i;

                String comment = "";

                /* ===============================================================
                 * コマンド引数取得
                 * ============================================================= */
                MsgFlag = int.Parse(args[0]);
                UserName = args[1];
                HostAdr = args[2];
                int LogOut = int.Parse(args[3]);



                /* ===============================================================
                 * IPアドレス・コンピュータ名チェック
                 * ============================================================= */
                ret = false;
                // Each failed attempt sleeps one second, including the fifth, so a silent host
                // costs five pings plus five seconds.
                for (i = 0; i < 5; i++)
                {
                    ret = Net.DoPing(HostAdr);
                    if (ret == true)
                    {
                        break;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                }



                /* ===============================================================
                 * メッセージボックス表示
                 * ============================================================= */
                if (ret == false)
                {
                    // A failure is reported whatever MsgFlag holds; only the success message
                    // depends on it.
                    comment= UserName + "　|　" + HostAdr + "のアドレスのサーバーは、落ちている可能性があります。";
                    
                    Encoding sjisEnc = Encoding.GetEncoding("Shift-JIS");
                    // The native call takes a byte buffer and an explicit length, so the host is
                    // encoded first; UserName is not passed.
                    Byte[] strBytes = sjisEnc.GetBytes(HostAdr);

                    DllWrapper.CallDll.SendMail(strBytes, strBytes.Length);

                    MessageBox.Show(comment);
                }
                else
                {
                    if (MsgFlag != 0)
                    {
                        comment = UserName + "　|　" + HostAdr + "のサーバーへの接続は、成功しました。";
                        MessageBox.Show(comment);
                    }
                }



                /* ===============================================================
                 * ログ出力
                 * ============================================================= */
                if (MsgFlag == 0 && LogOut == 1)
                {
                    // CreateDirectory also creates any missing parent folders under the shared
                    // application data folder.
                    String AppDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\サーバーが落ちてないか自動的に監視\\Log";

                    if (!System.IO.Directory.Exists(AppDir))
                    {
                        System.IO.Directory.CreateDirectory(AppDir);
                    }    

                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    // The name is the year followed by a zero-padded month and day, so month 3,
                    // day 7 ends in 0307LogFile.txt, giving one file per day.
                    sb.AppendFormat("{0}\\{1}{2}{3}LogFile.txt", AppDir, DateTime.Now.Year.ToString(), DateTime.Now.Month.ToString().PadLeft(2, '0'), DateTime.Now.Day.ToString().PadLeft(2, '0'));

                    System.Text.StringBuilder writeStr = new System.Text.StringBuilder();

                    if (ret == true)
                    {
                        // Time fields are not padded, so 9 hours, 5 minutes and 3 seconds prints
                        // as 9:5:3.
                        writeStr.AppendFormat("{0}年{1}月{2}日 {3}:{4}:{5} [成功] {6} | {7}\r\n",
                            DateTime.Now.Year.ToString(),
                            DateTime.Now.Month.ToString(),
                            DateTime.Now.Day.ToString(),
                            DateTime.Now.Hour.ToString(),
                            DateTime.Now.Minute.ToString(),
                            DateTime.Now.Second.ToString(),
                            UserName, HostAdr);
                    }
                    else
                    {
                        writeStr.AppendFormat("{0}年{1}月{2}日 {3}:{4}:{5} [失敗] {6} | {7}\r\n",
                            DateTime.Now.Year.ToString(),
                            DateTime.Now.Month.ToString(),
                            DateTime.Now.Day.ToString(),
                            DateTime.Now.Hour.ToString(),
                            DateTime.Now.Minute.ToString(),
                            DateTime.Now.Second.ToString(),
                            UserName, HostAdr);
                    }

                    String strFile = sb.ToString();
                    // Code page 932 is Windows Shift-JIS, the same encoding used for the native
                    // call.
                    System.Text.Encoding sjisEncode = System.Text.Encoding.GetEncoding(932);
                    System.IO.File.AppendAllText(strFile, writeStr.ToString(), sjisEncode);
                }

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("原因不明のエラーが発生しました。:" + ex.Message);
            }
            finally
            {
                // This runs after success, failure or an exception alike, so the process stays
                // alive until the form closes.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new frmMain());
            }
        }
    }
}
