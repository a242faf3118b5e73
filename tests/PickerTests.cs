/*
 * Tests the module's two picker entry points. ZPSel_View builds the lookup or detail view that an
 * editor button or dual list opens. ZPSel_DualList returns the plain text items of a dual list.
 * StartWithBook fills the chosen 2014 book with subject-template items, voucher subjects, check
 * codes and smart-check items. It also adds near misses (another master, another book, another
 * year, an item without a master) that must stay out of the results. What a picker lists depends
 * on the funID, the selector value and the type and members of the edited object passed as info.
 */
using System;
using System.Collections;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using pellavel.Module.pub;
using Xunit;

namespace pellavel.Module.Tests
{
    /// <summary>An edited object with the members some pickers read.</summary>
    public class ZPTestJTSel : ZPLiteBase
    {
        public ZPTestJTSel(Session session) : base(session) { }
        /// <summary>
        /// Setting JTCZFS to 追加集合 switches a dual list from voucher subjects to subject-template
        /// names, and AttenAnnual supplies the year to filter by, as DualListItemRules shows.
        /// </summary>
        public EnumJTCZFS JTCZFS { get; set; }
        public int AttenAnnual { get; set; }
    }

    public class PickerTests
    {
        ZPAUDAccountBook book, otherBook;

        /// <summary>The selected book's subject template, voucher subjects, check codes and smart-check template, and some of another book.</summary>
        void StartWithBook(bool withSubjectTemplate = true)
        {
            Host.Start();
            book = Host.ChooseBook();
            otherBook = Host.Create<ZPAUDAccountBook>();
            ZPPUBSubjectTPLMaster master = Host.Create<ZPPUBSubjectTPLMaster>();
            // With false the group has no subject template, though the master and its items still
            // exist.
            book.ZPPUBMBGroup.ZPPUBSubjectTPLMaster = withSubjectTemplate ? master : null;
            Item(master, "1002", "银行存款");
            Item(master, "1001", "库存现金");
            // An item of another master, which must not appear in any list.
            Item(Host.Create<ZPPUBSubjectTPLMaster>(), "1003", "其他");
            // The 2014 subjects differ by flag so each selector picks a distinct set: 1001 has
            // WBBZ; 1002 has SLBZ, Check3 and CheckCount 1; 1122 has Check2 and CheckCount 2.
            Subject(book, 2014, "1122", s => { s.CheckCount = 2; s.Check2 = true; });
            Subject(book, 2014, "1001", s => s.WBBZ = true);
            Subject(book, 2014, "1002", s => { s.SLBZ = true; s.Check3 = true; s.CheckCount = 1; });
            // 1013 has the same flag as 1001 but year 2013, and 9001 belongs to another book; they
            // test the year and book filters.
            Subject(book, 2013, "1013", s => s.WBBZ = true);
            Subject(otherBook, 2014, "9001", s => s.WBBZ = true);
            Code(book, EnumAudCheckModel.AudCheckCode2, "02");
            Code(book, EnumAudCheckModel.AudCheckCode2, "01");
            Code(book, EnumAudCheckModel.AudCheckCode4, "04");
            // Check code 03 belongs to another book and must be left out.
            Code(otherBook, EnumAudCheckModel.AudCheckCode2, "03");
            ZPPUBZNCZTPLMaster zncz = Host.Create<ZPPUBZNCZTPLMaster>();
            book.ZPPUBMBGroup.ZPPUBZNCZTPLMaster = zncz.Oid;
            // Items are made B then A, so sorted results prove ordering by code. Item C has no
            // master and must be excluded.
            foreach (string code in new[] { "B", "A" })
            {
                ZPPUBZNCZTPLItem item = Host.Create<ZPPUBZNCZTPLItem>();
                item.ZPPUBZNCZTPLMaster = zncz;
                item.Code = code;
                item.Name = "审核人" + code;
            }
            Host.Create<ZPPUBZNCZTPLItem>().Code = "C";
        }

        static void Item(ZPPUBSubjectTPLMaster master, string code, string fullName)
        {
            ZPPUBSubjectTPLItem item = Host.Create<ZPPUBSubjectTPLItem>();
            item.ZPPUBSubjectTPLMaster = master;
            item.Code = code;
            item.FullName = fullName;
        }

        static void Subject(ZPAUDAccountBook book, ushort year, string oldCode, Action<ZPAUDVoucherSubject> set)
        {
            ZPAUDVoucherSubject subject = Host.Create<ZPAUDVoucherSubject>();
            subject.ZPAUDAccountBook = book;
            subject.Year = year;
            subject.OldCode = oldCode;
            subject.FullName = "科目" + oldCode;
            set(subject);
        }

        static void Code(ZPAUDAccountBook book, EnumAudCheckModel model, string code)
        {
            ZPAUDCheckCode checkCode = Host.Create<ZPAUDCheckCode>();
            checkCode.ZPAUDAccountBook = book;
            checkCode.CheckModel = model;
            checkCode.Code = code;
            checkCode.Name = "方式" + code;
        }

        static View Pick(string funID, object sel, ZPLiteBase info, object para4 = null)
        {
            // Passes a fixed list view id, an empty string, sel as the selector, the edited object
            // with its type info, and para4.
            return Host.Module.ZPSel_View(funID, "ZPPUBTest_ListView", string.Empty, sel, info, XafTypesInfo.Instance.FindTypeInfo(info.GetType()), para4, null);
        }

        /// <summary>What the picker lists: subject-template full names or voucher-subject old codes.</summary>
        static string[] Listed(View view)
        {
            return ((ListView)view).CollectionSource.List.Cast<object>()
                .Select(o => o is ZPPUBSubjectTPLItem ? ((ZPPUBSubjectTPLItem)o).FullName : ((ZPAUDVoucherSubject)o).OldCode).OrderBy(s => s).ToArray();
        }

        static ArrayList Items(string funID, EnumDualList sel, ZPLiteBase info)
        {
            // Only funID, the selector and the edited object vary; the last two arguments are
            // null.
            return Host.Module.ZPSel_DualList(funID, sel, info, XafTypesInfo.Instance.FindTypeInfo(info.GetType()), null, null);
        }

        [Fact]
        public void ButtonEditSubjectCodeListsTheBooksSubjectTemplateItems()
        {
            StartWithBook();
            View view = Pick("ButtonEdit", EnumSingleSel.科目代码, Host.Create<ZPAUDVoucherSubject>());
            Assert.Equal("ZPPUBSubjectTPLItem_LookupListView", view.Id);
            // 1003 under the other master is missing, and the names are ordered by Listed, not by
            // code.
            Assert.Equal(new[] { "库存现金", "银行存款" }, Listed(view));
        }

        [Fact]
        public void ButtonEditVoucherSelectorsNarrowTheBooksSubjectsOfTheYear()
        {
            StartWithBook();
            ZPAUDVoucherSubject edited = Host.Create<ZPAUDVoucherSubject>();
            edited.Year = 2014;
            Assert.Equal(new[] { "1001" }, Listed(Pick("ButtonEdit", EnumSingleSel.查询插入集合_文本类, edited)));
            Assert.Equal(new[] { "1002" }, Listed(Pick("ButtonEdit", EnumSingleSel.查询插入集合_数量类, edited)));
            Assert.Equal(new[] { "1002", "1122" }, Listed(Pick("ButtonEdit", EnumSingleSel.查询插入集合1, edited)));
            Assert.Equal(new[] { "1122" }, Listed(Pick("ButtonEdit", EnumSingleSel.查询插入集合2, edited)));
            ZPAUDCheckCode checkCode = Host.Create<ZPAUDCheckCode>();
            checkCode.CheckModel = EnumAudCheckModel.AudCheckCode3;
            // The 辅助核算类 selector is given a check code of model AudCheckCode3 and picks the
            // subject with Check3.
            Assert.Equal(new[] { "1002" }, Listed(Pick("ButtonEdit", EnumSingleSel.查询插入集合_辅助核算类, checkCode)));

            edited.Year = 2013;
            // Changing the edited subject's year to 2013 switches the list to 1013.
            Assert.Equal(new[] { "1013" }, Listed(Pick("ButtonEdit", EnumSingleSel.查询插入集合_文本类, edited)));
            ZPPUBAUDGZDG sheet = Host.Create<ZPPUBAUDGZDG>();
            sheet.ZPAUDAccountBookOid = otherBook.Oid.ToString();
            // A workpaper pointing at the other book lists that book's subject, not the chosen
            // book's.
            Assert.Equal(new[] { "9001" }, Listed(Pick("ButtonEdit", EnumSingleSel.查询插入集合_文本类, sheet)));
        }

        [Fact]
        public void ButtonEditWorkpaperCodeSetGivesAFormulaDetailView()
        {
            StartWithBook();
            // para4 becomes the formula text BDS. Its type follows the edited object and the text:
            // a group with 底稿A01 gives AudLJ_MBModel3, a group with A01 gives AudLJ_GZDG_Init, and
            // a voucher subject gives 未设置.
            DetailView view = (DetailView)Pick("ButtonEdit", EnumSingleSel.底稿代码集合, Host.Create<ZPPUBMBGroup>(), "底稿A01");
            ZPPUBQSGSBDS formula = (ZPPUBQSGSBDS)view.CurrentObject;
            Assert.Equal("ZPPUBQSGSBDS_DetailView", view.Id);
            Assert.Equal("底稿A01", formula.BDS);
            Assert.Equal(EnumAudQSMBBDSLX.AudLJ_MBModel3, formula.AudQSMBBDSLX);
            formula = (ZPPUBQSGSBDS)Pick("ButtonEdit", EnumSingleSel.底稿代码集合, Host.Create<ZPPUBMBGroup>(), "A01").CurrentObject;
            Assert.Equal(EnumAudQSMBBDSLX.AudLJ_GZDG_Init, formula.AudQSMBBDSLX);
            formula = (ZPPUBQSGSBDS)Pick("ButtonEdit", EnumSingleSel.底稿代码集合, Host.Create<ZPAUDVoucherSubject>(), "A01").CurrentObject;
            Assert.Equal(EnumAudQSMBBDSLX.未设置, formula.AudQSMBBDSLX);
        }

        [Fact]
        public void DualListViewsListSubjectTemplateItemsOrVoucherSubjects()
        {
            StartWithBook();
            ZPAUDVoucherSubject edited = Host.Create<ZPAUDVoucherSubject>();
            edited.Year = 2014;
            Assert.Equal(new[] { "库存现金", "银行存款" }, Listed(Pick("DualList", EnumDualList.科目对照明细, edited)));
            Assert.Equal(new[] { "1122" }, Listed(Pick("DualList", EnumDualList.查询插入集合2, edited)));
            // A funID other than ButtonEdit or DualList gives no view.
            Assert.Null(Pick("Other", EnumDualList.科目对照明细, edited));
        }

        [Fact]
        public void DualListItemsForEachSelector()
        {
            StartWithBook();
            ZPAUDVoucherSubject edited = Host.Create<ZPAUDVoucherSubject>();
            edited.Year = 2014;
            Assert.Equal(new[] { "库存现金", "银行存款" }, Items("", EnumDualList.科目对照明细, edited).Cast<string>());
            // Subject items read "code name". Only subjects with a CheckCount, 1002 and 1122,
            // appear for 查询插入集合1.
            Assert.Equal(new[] { "1002 科目1002", "1122 科目1122" }, Items("DualListSelKM", EnumDualList.查询插入集合1, edited).Cast<string>());
            // Only items of the group's smart-check master appear, sorted by code; C has no
            // master.
            Assert.Equal(new[] { "A 审核人A", "B 审核人B" }, Items("", EnumDualList.审核人名单, edited).Cast<string>());
            // Check codes of model 2 from the chosen book only, sorted by code, so 03 of the other
            // book is absent.
            Assert.Equal(new[] { "01 方式01", "02 方式02" }, Items("", EnumDualList.审计方式2, edited).Cast<string>());
            Assert.Equal(new[] { "04 方式04" }, Items("", EnumDualList.审计方式4, edited).Cast<string>());
        }

        [Fact]
        public void DualListItemRules()
        {
            StartWithBook();
            ZPTestJTSel edited = Host.Create<ZPTestJTSel>();
            edited.AttenAnnual = 2013;
            // For this edited type the year comes from AttenAnnual, so 2013 gives 1013.
            Assert.Equal(new[] { "1013 科目1013" }, Items("DualListSelKM", EnumDualList.查询插入集合_文本类, edited).Cast<string>());
            edited.JTCZFS = EnumJTCZFS.追加集合;
            // With 追加集合 the same selector lists subject-template names instead.
            Assert.Equal(new[] { "库存现金", "银行存款" }, Items("DualListSelKM", EnumDualList.查询插入集合_文本类, edited).Cast<string>());
        }

        [Fact]
        public void GroupWithoutSubjectTemplateGivesTheMessage()
        {
            StartWithBook(false);
            Assert.Null(Pick("ButtonEdit", EnumSingleSel.科目代码, Host.Create<ZPAUDVoucherSubject>()));
            Assert.Equal("请先执行【工作模版组合】，选择“科目对照模版”", Host.LastMessage);
            // The messages are cleared so the next assertion proves ZPSel_DualList shows the
            // message as well.
            DevExpress.XtraEditors.XtraMessageBox.Shown.Clear();
            Assert.Empty(Items("", EnumDualList.科目对照明细, Host.Create<ZPTestJTSel>()));
            Assert.Equal("请先执行【工作模版组合】，选择“科目对照模版”", Host.LastMessage);
        }

        [Fact]
        public void WithoutABookThePickersGiveTheMessageAndNothing()
        {
            Host.Start();
            ZPAUDVoucherSubject edited = Host.Create<ZPAUDVoucherSubject>();
            Assert.Null(Pick("ButtonEdit", EnumSingleSel.科目代码, edited));
            Assert.Null(Pick("DualList", EnumDualList.查询插入集合1, edited));
            Assert.Empty(Items("DualListSelKM", EnumDualList.查询插入集合1, edited));
            // Each of the three calls must show the message once.
            Assert.Equal(3, DevExpress.XtraEditors.XtraMessageBox.Shown.Count(m => m == "你必须先选择“财务查询项目及账套”"));
        }
    }
}
