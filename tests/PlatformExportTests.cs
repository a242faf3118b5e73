/*
 * Exercises the dialog that exports a project's workpapers to an audit platform, and its import
 * counterpart, end to end through Host. StartWithWorkpapers seeds a chosen book with workpapers
 * and points ZpmainRemoteClient.BakeUpPath at a fresh temp folder. Export then opens the dialog,
 * fills in project, mode and URL, and accepts it. The tests inspect the files written, the zip
 * entries and the XML manifest, Host.LastMessage and ZPStandInLog.Calls. HTTP cases run a local
 * Platform.PlatformServer on a port FreePort picks.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.BaseImpl;
using ICSharpCode.SharpZipLib.Zip;
using pellavel.Module.pub;
using Xunit;

namespace pellavel.Module.Tests
{
    public class PlatformExportTests
    {
        /// <summary>
        /// Set by StartWithWorkpapers; their Oids are the expected attachment file names.
        /// </summary>
        ZPPUBGZDG_SJZJ evidence;
        ZPPUBGZDG_GZJL record;

        /// <summary>Two workpapers of the selected project (one evidence with a file, one without, one work record), one of another project.</summary>
        void StartWithWorkpapers()
        {
            Host.Start();
            // A new folder per run lets ExportFolder's Single() and the Directory.Exists check in
            // ProjectWithoutPortIdWritesNothing see only this test's output; it must be set before
            // any export.
            ZpmainRemoteClient.BakeUpPath = Path.Combine(Path.GetTempPath(), "zperpaud-" + Guid.NewGuid());
            Host.ChooseBook();
            ZPPUBAUDGZDG sheet = Host.Create<ZPPUBAUDGZDG>(), sheet2 = Host.Create<ZPPUBAUDGZDG>();
            sheet.ZPPUBDBCWCX = sheet2.ZPPUBDBCWCX = Host.Project;
            sheet.Name = "货币资金";
            sheet2.Name = "应收账款";
            evidence = Host.Create<ZPPUBGZDG_SJZJ>();
            evidence.File = new FileData(Host.Project.Session) { FileName = "银行对账单.pdf", Content = new byte[] { 1, 2, 3 } };
            sheet.ZPPUBGZDG_SJZJs.Add(evidence);
            // An evidence with no File: the expected listings hold just two Oids, so it yields no
            // attachment.
            sheet.ZPPUBGZDG_SJZJs.Add(Host.Create<ZPPUBGZDG_SJZJ>());
            record = Host.Create<ZPPUBGZDG_GZJL>();
            record.File = new FileData(Host.Project.Session) { FileName = "记录.xlsx", Content = new byte[] { 4, 5 } };
            sheet2.ZPPUBGZDG_GZJLs.Add(record);
            // A sheet under a different ZPPUBDBCWCX; the manifest assertion lists only the two
            // names above, so it must be left out.
            Host.Create<ZPPUBAUDGZDG>().ZPPUBDBCWCX = Host.Create<ZPPUBDBCWCX>();
        }

        /// <summary>
        /// Compares frame counts around navigation and returns the new dialog's object, or null
        /// when no frame opened. ZPRun_NAV must return true even when it refuses, as in
        /// ImportNeedsABookAndPassesTheSelectedProject.
        /// </summary>
        static ZPPUB_JSPTJH_Sel OpenDialog(EnumXAFViewSelFun fun)
        {
            int frames = Host.App.ShowViewStrategy.Frames.Count;
            Assert.True(Host.Module.ZPRun_NAV(null, fun.ToString(), "", AppEnumViewSSMK.PUB, null, null, null, null));
            return Host.App.ShowViewStrategy.Frames.Count > frames ? (ZPPUB_JSPTJH_Sel)Host.LastFrame.View.CurrentObject : null;
        }

        static void Accept()
        {
            Host.LastFrame.GetController<DialogController>().AcceptAction.DoExecute();
        }

        /// <summary>
        /// Opens the export dialog, sets project, link mode and URL, then accepts, returning the
        /// dialog object so callers can compare it with a later open.
        /// </summary>
        static ZPPUB_JSPTJH_Sel Export(EnumJSPTLJLX mode, string httpIP = null)
        {
            ZPPUB_JSPTJH_Sel sel = OpenDialog(EnumXAFViewSelFun.JSPT_DGDC_Pro);
            sel.SelDBDefine = Host.Project;
            sel.JSPTLJLX = mode;
            sel.httpIP = httpIP;
            Accept();
            return sel;
        }

        /// <summary>
        /// Single() fails unless exactly one run folder sits under the project's folder in the
        /// export root.
        /// </summary>
        static string ExportFolder()
        {
            return Directory.GetDirectories(Path.Combine(ZpmainRemoteClient.BakeUpPath, "项目底稿导出到平台", "项目甲")).Single();
        }

        /// <summary>
        /// Binding port 0 lets the OS pick a free loopback port, which is read and released for the
        /// test to use.
        /// </summary>
        static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public void FileModeWritesManifestAttachmentsAndZipAndShowsTheFolder()
        {
            StartWithWorkpapers();
            Export(EnumJSPTLJLX.本地文件);

            string dir = ExportFolder();
            // Attachments are named by Oid beside the manifest; the folder also holds the zip,
            // while the zip holds just these three.
            string[] expected = { evidence.Oid.ToString(), record.Oid.ToString(), "项目甲_项目底稿导出.xml" };
            Assert.Equal(expected.Concat(new[] { "项目甲_项目底稿导出.zip" }).OrderBy(n => n), Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n));
            using (ZipFile zip = new ZipFile(Path.Combine(dir, "项目甲_项目底稿导出.zip")))
            {
                Assert.Equal(expected.OrderBy(n => n), zip.Cast<ZipEntry>().Select(e => e.Name).OrderBy(n => n));
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(dir, "项目甲_项目底稿导出.xml"));
            // Names follow sheet creation order; the third sheet belongs to another project and is
            // absent.
            Assert.Equal(new[] { "货币资金", "应收账款" }, doc.SelectNodes("/底稿接口/审计底稿/底稿名称").Cast<XmlNode>().Select(n => n.InnerText));
            // The type comes from the evidence's extension: "银行对账单.pdf" gives "pdf".
            Assert.Equal("pdf", doc.SelectSingleNode("/底稿接口/审计证据/文件类型").InnerText);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(dir, evidence.Oid.ToString())));
            ZPStandInCall shown = ZPStandInLog.Calls.Last();
            Assert.Equal("ShowDir", shown.Name);
            // Both sides are normalised and a trailing separator trimmed, so "dir" and "dir\"
            // compare equal.
            Assert.Equal(Path.GetFullPath(dir), Path.GetFullPath((string)shown.Args[0]).TrimEnd(Path.DirectorySeparatorChar));
        }

        [Fact]
        public void HttpModePostsTheZipToThePlatform()
        {
            StartWithWorkpapers();
            string url = "http://127.0.0.1:" + FreePort() + "/";
            using (Platform.PlatformServer platform = new Platform.PlatformServer(url, Path.Combine(ZpmainRemoteClient.BakeUpPath, "platform")))
            {
                Export(EnumJSPTLJLX.HTTP, url);

                // The posted body must match the zip byte for byte, so HTTP mode still writes the
                // local folder.
                Assert.Equal(File.ReadAllBytes(Path.Combine(ExportFolder(), "项目甲_项目底稿导出.zip")), File.ReadAllBytes(platform.Received.Single()));
                Assert.Equal("上报到审计作业平台操作完成:项目甲", Host.LastMessage);
            }
            // Unlike file mode, a successful upload does not open the folder.
            Assert.DoesNotContain(ZPStandInLog.Calls, c => c.Name == "ShowDir");
        }

        [Fact]
        public void HttpModeShowsTheFailureWhenThePlatformRefuses()
        {
            StartWithWorkpapers();
            string url = "http://127.0.0.1:" + FreePort() + "/";
            using (Platform.PlatformServer platform = new Platform.PlatformServer(url, Path.Combine(ZpmainRemoteClient.BakeUpPath, "platform")) { Refuse = true })
            {
                Export(EnumJSPTLJLX.HTTP, url);
            }
            // Checked after disposal, once the refused request has finished.
            Assert.Equal("上报到审计作业平台失败:项目甲", Host.LastMessage);
        }

        [Fact]
        public void HttpModeWithNothingListeningShowsTheConnectionError()
        {
            StartWithWorkpapers();
            // No listener on the chosen port, so the message starts with the connection-error
            // prefix.
            Export(EnumJSPTLJLX.HTTP, "http://127.0.0.1:" + FreePort() + "/");
            Assert.StartsWith("无法连接作业平台:", Host.LastMessage);
        }

        [Fact]
        public void ProjectWithoutPortIdWritesNothing()
        {
            StartWithWorkpapers();
            Host.Project.DYPortOid = null;
            Export(EnumJSPTLJLX.本地文件);
            Assert.Equal("请先设置项目：对应门户项目ID", Host.LastMessage);
            // Without DYPortOid the export stops before anything is written, not even the root
            // folder.
            Assert.False(Directory.Exists(ZpmainRemoteClient.BakeUpPath));
        }

        [Fact]
        public void ProjectNameThatCannotNameAFolderExportsUnderTheDateFolder()
        {
            StartWithWorkpapers();
            // A 100-character name cannot serve as a folder, so the run folder goes straight under
            // the export root and the zip loses its project prefix.
            Host.Project.Name = new string('甲', 100);
            Export(EnumJSPTLJLX.本地文件);
            string dir = Directory.GetDirectories(Path.Combine(ZpmainRemoteClient.BakeUpPath, "项目底稿导出到平台")).Single();
            Assert.True(File.Exists(Path.Combine(dir, "项目底稿导出.zip")));
        }

        [Fact]
        public void SecondRunFindsTheFirstRunsSettings()
        {
            StartWithWorkpapers();
            // File mode ignores the URL, yet it is still kept on the dialog object.
            ZPPUB_JSPTJH_Sel first = Export(EnumJSPTLJLX.本地文件, "http://127.0.0.1:1/");
            ZPPUB_JSPTJH_Sel second = OpenDialog(EnumXAFViewSelFun.JSPT_DGDC_Pro);
            Assert.Same(first, second);
            Assert.Equal("http://127.0.0.1:1/", second.httpIP);
            // Each function keeps its own dialog object; export settings do not carry over to
            // import.
            Assert.NotSame(second, OpenDialog(EnumXAFViewSelFun.JSPT_XMDR_Pro));
        }

        [Fact]
        public void ImportNeedsABookAndPassesTheSelectedProject()
        {
            Host.Start();
            // With no book chosen the dialog never opens and only a message is shown.
            Assert.Null(OpenDialog(EnumXAFViewSelFun.JSPT_XMDR_Pro));
            Assert.Equal("你必须先选择“财务查询项目及账套”", Host.LastMessage);

            Host.ChooseBook();
            ZPPUB_JSPTJH_Sel sel = OpenDialog(EnumXAFViewSelFun.JSPT_XMDR_Pro);
            Assert.Same(Host.Project, sel.SelDBDefine);
            Accept();
            // The only logged call since Host.Start is the import, which gets the dialog object as
            // its first argument.
            ZPStandInCall call = ZPStandInLog.Calls.Single();
            Assert.Equal("ZPPUBDBCWCX_DR_XML", call.Name);
            Assert.Same(sel, call.Args[0]);
        }
    }
}
