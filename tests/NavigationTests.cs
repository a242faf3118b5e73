/*
 * Exercises the module's ZPRun_NAV dispatcher, which takes a function record, a function id or a
 * view id and then opens a view, makes workpapers or calls other modules. Each test resets the
 * session with Host.Start and usually chooses the 2014 book. It then calls Nav and compares the
 * recorded calls, the message boxes shown, the frames opened and the workpapers in the current
 * book. Calls renders each call through ZPStandInCall.ToString, so arrays appear in brackets and
 * nulls as empty text, and many assertions compare that exact text. A false return means the
 * dispatcher did not handle the entry at all.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using pellavel.Module.pub;
using Xunit;

namespace pellavel.Module.Tests
{
    public class NavigationTests
    {
        /// <summary>
        /// Passes the view's module as the fourth argument (PUB by default) and nulls for the rest.
        /// funID defaults to empty, so the function record or the view id decides.
        /// </summary>
        static bool Nav(ZPPUBFunAll fun, string funID = "", string viewID = "ZPPUBFun_View", AppEnumViewSSMK ssmk = AppEnumViewSSMK.PUB)
        {
            return Host.Module.ZPRun_NAV(fun, funID, viewID, ssmk, null, null, null, null);
        }

        static ZPPUBFunAll Fun(EnumXAFFunType type, EnumXAFOtherViewFun other = EnumXAFOtherViewFun.未设置)
        {
            // ViewID is set to the same id Nav passes by default, ZPPUBFun_View.
            ZPPUBFunAll fun = Host.Create<ZPPUBFunAll>();
            fun.XAFFunType = type;
            fun.XAFOtherViewFun = other;
            fun.ViewID = "ZPPUBFun_View";
            return fun;
        }

        static string Calls()
        {
            // Joins the calls with "; ", giving text such as "PUBModule.ZP_GetObject(MakeGZDGCode,
            // [...], , , , )", where the four trailing empties are para2 to para5.
            return string.Join("; ", ZPStandInLog.Calls);
        }

        static ZPPUBAUDGZDG Sheet(ZPPUBDBCWCX project, Guid bookOid, string code = null)
        {
            ZPPUBAUDGZDG sheet = Host.Create<ZPPUBAUDGZDG>();
            // The workpaper is tied to its book by the book's Oid as a string, the way ChooseBook
            // links the book, and to its project by reference.
            sheet.ZPPUBDBCWCX = project;
            sheet.ZPAUDAccountBookOid = bookOid.ToString();
            sheet.Code = code;
            return sheet;
        }

        [Fact]
        public void WorkpaperGenerationAsksThePUBModule()
        {
            Host.Start();
            Host.ChooseBook();
            // With no function record, the template code A0101 comes from the id itself and the
            // call is tagged NAV. A function record gives MDI instead, as the second and third
            // expected calls show.
            Assert.True(Nav(null, "DG_To_CW_MB_A0101"));
            ZPPUBFunAll byOid = Fun(EnumXAFFunType.aud_CalGZDG);
            // aud_CalGZDG uses the record's template Oid (MakeGZDGOid, one flag fewer);
            // aud_CalGZDG_MPP uses its MBCode (MakeGZDGCode).
            byOid.ZPPUBGZDGTPLItem = Guid.NewGuid();
            Nav(byOid);
            ZPPUBFunAll byCode = Fun(EnumXAFFunType.aud_CalGZDG_MPP);
            byCode.MBCode = "B02";
            Nav(byCode);
            // 2014 and 12 are the end year and month set by ChooseBook.
            Assert.Equal("PUBModule.ZP_GetObject(MakeGZDGCode, [A0101, 不操作, 2014, 12, NAV, True, False, False], , , , ); "
                + "PUBModule.ZP_GetObject(MakeGZDGOid, [" + byOid.ZPPUBGZDGTPLItem + ", 不操作, 2014, 12, MDI, False, False], , , , ); "
                + "PUBModule.ZP_GetObject(MakeGZDGCode, [B02, 不操作, 2014, 12, MDI, True, False, False], , , , )", Calls());

            ZPStandInLog.Calls.Clear();
            byCode.MBCode = "";
            // An empty MBCode must stop the dispatcher before any module is asked and show a
            // message instead.
            Nav(byCode);
            Assert.Empty(ZPStandInLog.Calls);
            Assert.Equal("未设置底稿模版代码", Host.LastMessage);
        }

        /// <summary>
        /// Set by StartWithTemplates. xUnit builds a new class instance for each test, so these
        /// fields never carry over between tests.
        /// </summary>
        ZPPUBGZDGTPLItem[] templates;
        ZPPUBMyUser user;

        /// <summary>Templates A1 (of the group's master), A2 (AutoMake), A3 (neither); a workpaper A2 is in the book already.</summary>
        void StartWithTemplates()
        {
            Host.Start();
            user = Host.LogIn(EnumXAFSHQX.复核员);
            ZPAUDAccountBook book = Host.ChooseBook();
            book.ZPPUBMBGroup.ZPPUBGZDGTPLMaster = Host.Create<ZPPUBGZDGTPLMaster>();
            templates = new[] { "A1", "A2", "A3" }.Select(code => Host.Create<ZPPUBGZDGTPLItem>()).ToArray();
            for (int i = 0; i < templates.Length; i++)
            {
                templates[i].Code = "A" + (i + 1);
                templates[i].Name = "底稿A" + (i + 1);
            }
            templates[0].ZPPUBGZDGTPLMaster = book.ZPPUBMBGroup.ZPPUBGZDGTPLMaster;
            templates[1].AutoMake = true;
            // The A2 workpaper already in the book lets the tests check that an existing code is
            // not made twice.
            Sheet(Host.Project, book.Oid, "A2");
        }

        static string[] BookSheets()
        {
            // Codes of the workpapers matching the current project-and-book criteria from
            // ZPUtilsAudALL, read in the chosen project's session. They are sorted so assertions
            // need no order from the query.
            return new DevExpress.Xpo.XPCollection<ZPPUBAUDGZDG>(Host.Project.Session, DevExpress.Data.Filtering.CriteriaOperator.Parse(ZPUtilsAudALL.Get_Current_CWCX_Account_TJ()))
                .Select(s => s.Code).OrderBy(c => c).ToArray();
        }

        [Fact]
        public void ChoosingTemplatesBySearchMakesTheirWorkpapers()
        {
            StartWithTemplates();
            Assert.True(Nav(null, "aud_ZJXQSJCX_AKM"));
            ZPPUBCategoryGL_SearchClass search = (ZPPUBCategoryGL_SearchClass)Host.LastFrame.View.CurrentObject;
            // The search offers A1 (in the group's master) and A2 (AutoMake) but not A3. Results
            // are put in template order before comparing.
            Assert.Equal(new[] { templates[0].Oid, templates[1].Oid }, search.SearchClassResultDST.Select(d => d.SRCOid).OrderBy(o => Array.FindIndex(templates, t => t.Oid == o)));

            Host.LastFrame.GetController<DialogController>().AcceptAction.DoExecute();

            // Accepting the dialog adds only A1, because A2 was already there and still appears
            // once.
            Assert.Equal(new[] { "A1", "A2" }, BookSheets());
            ZPPUBAUDGZDG made = Host.App.CreateObjectSpace().FindObject<ZPPUBAUDGZDG>(DevExpress.Data.Filtering.CriteriaOperator.Parse("Code='A1'"));
            Assert.Equal("底稿A1", made.Name);
            Assert.Same(user, made.CreateUser);
            Assert.Same(Host.Project, made.ZPPUBDBCWCX);
            Assert.Equal("按具体科目直接选取模版操作完成，注意：同一张底稿只能分工给某一个人", Host.LastMessage);
            // After the workpapers are made, the root view is refreshed, and that is the last
            // recorded call.
            Assert.Equal("CurRootViewRefresh", ZPStandInLog.Calls.Last().Name);
        }

        [Fact]
        public void ChoosingTemplateGroupsMakesTheirWorkpapers()
        {
            StartWithTemplates();
            ZPAUDAccountBook book = ZPUtilsaudZT.Get_ZPAUDAccountBook();
            ZPPUBGZDGTPLItemGroup group = Host.Create<ZPPUBGZDGTPLItemGroup>(), empty = Host.Create<ZPPUBGZDGTPLItemGroup>();
            group.ZPPUBGZDGTPLMaster = empty.ZPPUBGZDGTPLMaster = book.ZPPUBMBGroup.ZPPUBGZDGTPLMaster;
            // The null entry is a group item without a template; the group must still make only A1
            // and A3.
            foreach (ZPPUBGZDGTPLItem template in new[] { templates[0], templates[2], null })
            {
                ZPPUBGZDGTPLItemGroupItem item = Host.Create<ZPPUBGZDGTPLItemGroupItem>();
                item.IncludeZPPUBGZDGTPLItem = template;
                group.ZPPUBGZDGTPLItemGroupItems.Add(item);
            }
            // A third group under another master must not appear in the lookup.
            Host.Create<ZPPUBGZDGTPLItemGroup>().ZPPUBGZDGTPLMaster = Host.Create<ZPPUBGZDGTPLMaster>();

            Assert.True(Nav(null, "aud_ZJXQSJCX_ADG"));
            Frame lookup = Host.LastFrame;
            Assert.Equal(TemplateContext.PopupWindow, lookup.Context);
            Assert.Equal("ZPPUBGZDGTPLItemGroup_LookupListView", lookup.View.Id);
            // The lookup lists only the groups of the chosen book's template master, in creation
            // order.
            Assert.Equal(new object[] { group, empty }, ((ListView)lookup.View).CollectionSource.List.Cast<object>());

            lookup.View.SelectedObjects = new[] { empty };
            lookup.GetController<DialogController>().AcceptAction.DoExecute();
            // An empty group must give a message and make nothing, leaving only A2.
            Assert.Equal("当前选择的底稿分组还未设置包含底稿，请在“底稿模版修改窗口设置”", Host.LastMessage);
            Assert.Equal(new[] { "A2" }, BookSheets());

            lookup.View.SelectedObjects = new[] { group };
            lookup.GetController<DialogController>().AcceptAction.DoExecute();
            Assert.Equal(new[] { "A1", "A2", "A3" }, BookSheets());
            Assert.Equal("直接选择底稿模版及程序操作完成,【注意：同一张底稿只能分工给某一个人】", Host.LastMessage);
        }

        [Fact]
        public void DocumentCommandsReachTheirStandInsWithTheBooksWorkpapers()
        {
            Host.Start();
            // Export folders are built from this root, then the project name, then the book name,
            // for example /bak/项目甲/账套2014 for the chosen book.
            ZpmainRemoteClient.BakeUpPath = "/bak";
            ZPAUDAccountBook book = Host.ChooseBook();
            ZPAUDAccountBook book2015 = Host.Create<ZPAUDAccountBook>();
            ZPPUBCWCXBook cwcxBook = Host.Create<ZPPUBCWCXBook>();
            cwcxBook.ZPAUDAccountBookOid = book2015.Oid.ToString();
            cwcxBook.ZPAUDAccountBookName = "账套2015";
            Host.Project.ZPPUBCWCXBooks.Add(cwcxBook);
            ZPPUBAUDGZDG sheet = Sheet(Host.Project, book.Oid), sheet2015 = Sheet(Host.Project, book2015.Oid);
            // A workpaper of the same book but another project must not be passed to any command.
            Sheet(Host.Create<ZPPUBDBCWCX>(), book.Oid);
            string projectPath = Path.Combine("/bak", "项目甲");

            Assert.True(Nav(null, "DG_Doc_DR"));
            Assert.Equal("Doc_DR_Pro", ZPStandInLog.Calls[0].Name);
            // Args[3] is the sheets argument of Doc_DR_Pro and Args[0] its selStr. Only the chosen
            // project's sheet of the chosen book goes in.
            Assert.Equal(new[] { sheet }, (IEnumerable)ZPStandInLog.Calls[0].Args[3]);
            Assert.Equal("0", ZPStandInLog.Calls[0].Args[0]);

            ZPStandInLog.Calls.Clear();
            Assert.True(Nav(null, "DG_Doc_DC"));
            // Calls[0] is not checked. Calls[1] is the export of the book's sheets, and Calls[2]
            // is the DBModule call with the book's folder.
            Assert.Equal(new[] { sheet }, (IEnumerable)ZPStandInLog.Calls[1].Args[0]);
            Assert.Equal("Doc_DC_Pro", ZPStandInLog.Calls[1].Name);
            Assert.Equal("DBModule.ZP_GetObject(XMDG_Doc_DC, PUB, " + Path.Combine(projectPath, "账套2014") + ", , , )", ZPStandInLog.Calls[2].ToString());

            ZPStandInLog.Calls.Clear();
            // Exporting the whole project runs one Doc_DC_Pro per book of the project, each with
            // only that book's sheets and its own folder. It then makes one DBModule call with the
            // project folder.
            Assert.True(Nav(null, "XM_DG_Doc_DC"));
            Assert.Equal(new[] { sheet }, (IEnumerable)ZPStandInLog.Calls[1].Args[0]);
            Assert.Equal(Path.Combine(projectPath, "账套2014"), ZPStandInLog.Calls[1].Args[2]);
            Assert.Equal(new[] { sheet2015 }, (IEnumerable)ZPStandInLog.Calls[2].Args[0]);
            Assert.Equal(Path.Combine(projectPath, "账套2015"), ZPStandInLog.Calls[2].Args[2]);
            Assert.Equal("DBModule.ZP_GetObject(XMDG_Doc_DC, PUB, " + projectPath + ", , , )", ZPStandInLog.Calls[3].ToString());

            ZPStandInLog.Calls.Clear();
            Assert.True(Nav(null, "aud_XMDR"));
            Assert.True(Nav(null, "aud_SJZJCJ"));
            // Across the two commands exactly one call is recorded: BJ_DR_pro with an empty
            // dirPath and mode 审计会计项目.
            Assert.Equal("BJ_DR_pro(, True, False, 审计会计项目)", Calls());
        }

        /// <summary>
        /// The end month in GVar is set to 13, 6 or 0, yet every expected period ends in month 12.
        /// 当期 and 本年 give 2014, 12 and 上年 gives 2013, 12, so the period passed does not copy GVar's
        /// end month.
        /// </summary>
        [Theory]
        [InlineData(EnumXAFFunNianType.当期, 13, "2014, 12")]
        [InlineData(EnumXAFFunNianType.本年, 6, "2014, 12")]
        [InlineData(EnumXAFFunNianType.上年, 0, "2013, 12")]
        public void PeriodFunctionsGetTheFunctionsPeriod(EnumXAFFunNianType nianType, ushort endMonth, string period)
        {
            Host.Start();
            Host.ChooseBook();
            GVar.SVar.ZPAUDAccountEndMonth = endMonth;
            ZPPUBFunAll hybb = Fun(EnumXAFFunType.AUD_AudHYBB), zncz = Fun(EnumXAFFunType.MakeZNCZFunctionView);
            hybb.XAFFunNianType = zncz.XAFFunNianType = nianType;
            Nav(hybb);
            Assert.True(Nav(zncz));
            // HYBB_Make gets Guid.Empty, then the year and month. CWZNCZ gets the function record
            // and only the year, taken from the first part of period.
            Assert.Equal("AudHYBBModule.ZP_GetObject(HYBB_Make, " + Guid.Empty + ", " + period + ", , ); AUDZTModule.ZP_GetObject(CWZNCZ, pellavel.Module.pub.ZPPUBFunAll, " + period.Split(',')[0] + ", , , )", Calls());
        }

        [Theory]
        [InlineData(EnumXAFOtherViewFun.一键准备审计轨迹, "Open_YJZB_Pro(False)")]
        [InlineData(EnumXAFOtherViewFun.账龄分析, "Open_ZLFX_All_Pro(True)")]
        [InlineData(EnumXAFOtherViewFun.生成会议报表, "OpenSC_HYBBSC_Pro(, True, )")]
        [InlineData(EnumXAFOtherViewFun.一键执行审计, "Open_YJZX_Pro(True)")]
        [InlineData(EnumXAFOtherViewFun.一键准备执行审计, "Open_YJZB_Pro(False); Open_YJZX_Pro(True)")]
        [InlineData(EnumXAFOtherViewFun.底稿打印_抬头显示, "ZPPUBDBCWCX_DV_Pro()")]
        [InlineData(EnumXAFOtherViewFun.底稿打印_底稿固定步骤ID, "ZPRun_NAV(pellavel.Module.pub.ZPPUBFunAll, 30c597a5-c6bd-4e1a-916f-44d43a35e2e6,")]
        [InlineData(EnumXAFOtherViewFun.利用专家组审计中心工作, "ZPRun_NAV(pellavel.Module.pub.ZPPUBFunAll, 59efdd62-d2b3-47e4-9976-70caacb70db6,")]
        [InlineData(EnumXAFOtherViewFun.利用内部审计工作, "ZPRun_NAV(pellavel.Module.pub.ZPPUBFunAll, 59efdd62-d2b3-47e4-9976-70caacb70db6,")]
        [InlineData(EnumXAFOtherViewFun.利用服务机构工作, "ZPRun_NAV(pellavel.Module.pub.ZPPUBFunAll, 59efdd62-d2b3-47e4-9976-70caacb70db6,")]
        [InlineData(EnumXAFOtherViewFun.分析被审计单位信息, "ZPRun_NAV(pellavel.Module.pub.ZPPUBFunAll, 59efdd62-d2b3-47e4-9976-70caacb70db6,")]
        [InlineData(EnumXAFOtherViewFun.销售购货对账, "Open_XSGDZ_Pro(MDI)")]
        [InlineData(EnumXAFOtherViewFun.汇总评价, "AUDModule.ZP_GetObject(ZHPJ_Pro, , False, ZPPUBAudZHPJ_DetailView, , )")]
        [InlineData(EnumXAFOtherViewFun.底稿数据收集, "ZPRun_NAV(pellavel.Module.pub.ZPPUBFunAll, 9f88698e-06e1-47bb-987d-3b3c979877ee,")]
        [InlineData(EnumXAFOtherViewFun.审计轨迹查看, "ZPRun_NAV(pellavel.Module.pub.ZPPUBFunAll, 9f88698e-06e1-47bb-987d-3b3c979877ee,")]
        [InlineData(EnumXAFOtherViewFun.审计轨迹上收数据, "DQXMZT_GZJL_DC()")]
        [InlineData(EnumXAFOtherViewFun.审计轨迹下收数据, "DQXMZT_GZJL_DR()")]
        [InlineData(EnumXAFOtherViewFun.审计轨迹打包, "DQXM_ZT_DC(True, pellavel.Module.pub.ZPPUBDBCWCX)")]
        public void OtherFunctionsReachTheirOpeners(EnumXAFOtherViewFun other, string expected)
        {
            Host.Start();
            Host.ChooseBook();
            // Creates three function records with these fixed values as both Oid and FunID, so
            // functions that forward to another record through ZPRun_NAV can find it.
            foreach (string oid in new[] { "30c597a5-c6bd-4e1a-916f-44d43a35e2e6", "59efdd62-d2b3-47e4-9976-70caacb70db6", "9f88698e-06e1-47bb-987d-3b3c979877ee" })
            {
                ZPPUBFunAll target = Fun(EnumXAFFunType.未设置);
                target.Oid = new Guid(oid);
                target.FunID = oid;
            }
            Assert.True(Nav(Fun(EnumXAFFunType.XAFOtherFun, other)));
            // Contains lets the expected text be a prefix of the recorded calls, as in the
            // forwarding cases that stop after the forwarded id, or span two calls, as 一键准备执行审计
            // does.
            Assert.Contains(expected, Calls());
        }

        [Fact]
        public void RunFunAllWithoutTheRecordShowsAMessage()
        {
            Host.Start();
            Host.ChooseBook();
            // Without the target record the forward fails softly: Nav still returns true, nothing
            // is recorded, and the message names the missing Oid.
            Assert.True(Nav(Fun(EnumXAFFunType.XAFOtherFun, EnumXAFOtherViewFun.分析被审计单位信息)));
            Assert.Empty(ZPStandInLog.Calls);
            Assert.Equal("未找到功能:59efdd62-d2b3-47e4-9976-70caacb70db6", Host.LastMessage);
        }

        [Fact]
        public void SmartCheckShowsTheGroupsTemplateMaster()
        {
            Host.Start();
            ZPAUDAccountBook book = Host.ChooseBook();
            ZPPUBFunAll fun = Fun(EnumXAFFunType.XAFOtherFun, EnumXAFOtherViewFun.智能查账);
            Assert.True(Nav(fun));
            Assert.Equal("请先执行【工作模版组合】，选择“对应智能查账方案模版”", Host.LastMessage);
            // Without a smart-check master on the book's group, only a message is shown and no
            // frame opens.
            Assert.Empty(Host.App.ShowViewStrategy.Frames);

            ZPPUBZNCZTPLMaster master = Host.Create<ZPPUBZNCZTPLMaster>();
            // The group holds the master's Oid, not the object, and the detail view must show that
            // same master instance.
            book.ZPPUBMBGroup.ZPPUBZNCZTPLMaster = master.Oid;
            Assert.True(Nav(fun));
            Assert.Equal("ZPPUBZNCZTPLMaster_DetailView", Host.LastFrame.View.Id);
            Assert.Same(master, Host.LastFrame.View.CurrentObject);
        }

        [Fact]
        public void SummaryEvaluationViewAsksTheAUDModule()
        {
            Host.Start();
            // Opening the summary evaluation view needs no chosen book, since only Host.Start runs
            // before it.
            Assert.True(Nav(null, "", "ZPPUBAudZHPJ_DetailView"));
            Assert.Equal("AUDModule.ZP_GetObject(ZHPJ_Pro, , False, ZPPUBAudZHPJ_DetailView, , )", Calls());
        }

        [Fact]
        public void GuardsStopBookBoundCommandsAndUnknownOnesAreNotHandled()
        {
            Host.Start();
            Assert.True(Nav(null, "DG_Doc_DR"));
            Assert.True(Nav(null, "aud_ZJXQSJCX_AKM"));
            Assert.True(Nav(Fun(EnumXAFFunType.XAFOtherFun, EnumXAFOtherViewFun.账龄分析)));
            Assert.True(Nav(null, "", "ZPPUBAUDGZDG_ListView"));
            Assert.True(Nav(null, "", "ZPPUBHYBB_View", AppEnumViewSSMK.AUDZT));
            // Five entries (two by id, one by function record, one by list view and one by an
            // AUDZT view) must each show the same message once and still return true, meaning they
            // were handled.
            Assert.Equal(5, DevExpress.XtraEditors.XtraMessageBox.Shown.Count(m => m == "你必须先选择“财务查询项目及账套”"));
            Assert.True(Nav(Fun(EnumXAFFunType.XAFOtherFun, EnumXAFOtherViewFun.审计轨迹下收数据)));
            // This function needs only a project, so its message differs from the book message.
            Assert.Equal("你必须先选择“财务查询项目”", Host.LastMessage);
            Assert.Empty(ZPStandInLog.Calls);
            Assert.Empty(Host.App.ShowViewStrategy.Frames);

            // An id nothing recognises returns false. Once a book is chosen, the workpaper list
            // view also returns false, so earlier it returned true only because the guard handled
            // it.
            Assert.False(Nav(null, "unknown"));
            Host.ChooseBook();
            Assert.False(Nav(null, "", "ZPPUBAUDGZDG_ListView"));
        }
    }
}
