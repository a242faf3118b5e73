/*
 * Drives three view controllers through real XAF frames and checks what their actions change or
 * call. Each test resets the shared session with Host.Start, builds objects, and shows a list or
 * detail view with Host.Show or Host.ShowList. It then finds an action by id with Host.Action and
 * runs DoExecute. Results are read back from the objects, from ZPStandInLog.Calls, from
 * Host.LastMessage and from Host.LastFrame. Activation tests set the view's AllowEdit under the
 * key "Query" and read Action.Active.ResultValue without executing anything.
 */
using System;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using pellavel.Module.pub;
using Xunit;

namespace pellavel.Module.Tests
{
    public class ControllerTests
    {
        [Fact]
        public void CancelCrossPeriodAdjustmentCallsTheMBModuleWithTheSessionsBook()
        {
            Host.Start();
            // The session's book comes from ChooseBook, while the selected check code is given a
            // second, different book; the Assert.Same below therefore shows the action passes the
            // book chosen in GVar, not the selected record's own book.
            ZPAUDAccountBook book = Host.ChooseBook();
            ZPAUDCheckCode other = Host.Create<ZPAUDCheckCode>();
            other.ZPAUDAccountBook = Host.Create<ZPAUDAccountBook>();
            Frame frame = Host.ShowList("ZPAUDCheckCode_ListView", typeof(ZPAUDCheckCode));
            frame.View.SelectedObjects = new[] { other };

            Host.Action(frame, "ZPAUDCheckCode_LVVC_SimpleAction").DoExecute();

            // Single fails the test unless exactly one call was recorded, so the action must make
            // no other recorded call.
            ZPStandInCall call = ZPStandInLog.Calls.Single();
            Assert.Equal("zperpaudMBModule.ZP_GetObject", call.Name);
            Assert.Equal("HSTZ_QX", call.Args[0]);
            Assert.Same(book, call.Args[1]);
            Assert.Equal("操作成功！", Host.LastMessage);
        }

        [Fact]
        public void SelectAllThenNoneSetsEveryOption()
        {
            XafApplication app = Host.Start();
            ZPPUBParaOther para = Host.Create<ZPPUBParaOther>();
            Frame frame = Host.Show(app.CreateDetailView(app.CreateObjectSpace(), para));

            // The select-all action must set each of ZDBC, XSTS and DYYL. The select-none action
            // run after it must clear all three, so the second assertion also proves select-none
            // undoes the first.
            Host.Action(frame, "ZPPUBParaUser_SelAllDVVC_SimpleAction").DoExecute();
            Assert.True(para.ZDBC && para.XSTS && para.DYYL);

            Host.Action(frame, "ZPPUBParaUser_SelNoDVVC_SimpleAction").DoExecute();
            Assert.False(para.ZDBC || para.XSTS || para.DYYL);
        }

        [Fact]
        public void BatchReviewMarksEverySelectedWorkpaper()
        {
            Host.Start();
            // The logged-in user's level is what the action is expected to stamp on each selected
            // workpaper as XAFSHQX.
            ZPPUBMyUser user = Host.LogIn(EnumXAFSHQX.主审);
            ZPPUBAUDGZDG[] sheets = { Host.Create<ZPPUBAUDGZDG>(), Host.Create<ZPPUBAUDGZDG>() };
            // Created but not selected, it must keep EnumAUDDGZT.编制中, so the action touches only
            // the selected objects.
            ZPPUBAUDGZDG untouched = Host.Create<ZPPUBAUDGZDG>();
            Frame frame = Host.ShowList("ZPPUBXMZYssjd_allZPPUBAUDGZDGs_ListView", typeof(ZPPUBAUDGZDG));
            frame.View.SelectedObjects = sheets;

            Host.Action(frame, "ZPPUBXMZYssjd_GZDGVC_PLTY_SimpleAction").DoExecute();

            foreach (ZPPUBAUDGZDG sheet in sheets)
            {
                Assert.Equal(EnumAUDDGZT.已复核修订, sheet.AUDDGZT);
                Assert.Same(user, sheet.AuditUser);
                Assert.Equal(EnumXAFSHQX.主审, sheet.XAFSHQX);
                // Only the date part is compared, so the stamp may carry any time of today.
                Assert.Equal(DateTime.Today, sheet.AuditDate.Date);
            }
            Assert.Equal(EnumAUDDGZT.编制中, untouched.AUDDGZT);
            // The action must register the workpaper type in ZPUtilsCore.RefreshTables, which
            // Host.Start empties before each test.
            Assert.Contains(typeof(ZPPUBAUDGZDG), ZPUtilsCore.RefreshTables);
        }

        /// <summary>
        /// With no user logged in, or a 会计员 user, both actions stay inactive on an editable view. A
        /// 复核员 user activates them. A 主审 user does not when the view is not editable, so both the
        /// level and editability are required.
        /// </summary>
        [Theory]
        [InlineData(null, true, false)]
        [InlineData(EnumXAFSHQX.会计员, true, false)]
        [InlineData(EnumXAFSHQX.复核员, true, true)]
        [InlineData(EnumXAFSHQX.主审, false, false)]
        public void ReviewActionsNeedALevelAboveAccountantAndAnEditableView(EnumXAFSHQX? level, bool editable, bool active)
        {
            XafApplication app = Host.Start();
            // A null level skips LogIn and leaves SecuritySystem.CurrentUserId null, as Host.Start
            // set it.
            if (level.HasValue) { Host.LogIn(level.Value); }
            ListView view = app.CreateListView("ZPPUBXMZYssjd_allZPPUBAUDGZDGs_ListView", new CollectionSource(app.CreateObjectSpace(), typeof(ZPPUBAUDGZDG)), true);
            // Setting the "Query" item of AllowEdit to false makes the view non-editable, since a
            // BoolList's result stays false while any item is false.
            view.AllowEdit.SetItemValue("Query", editable);
            Frame frame = Host.Show(view);
            Assert.Equal(active, Host.Action(frame, "ZPPUBXMZYssjd_GZDGVC_PLTY_SimpleAction").Active.ResultValue);
            Assert.Equal(active, Host.Action(frame, "ZPPUBXMZYssjd_GZDGVC_FHYJ_SimpleAction").Active.ResultValue);
        }

        [Fact]
        public void CancelCrossPeriodAdjustmentIsHiddenOnAQueryOnlyView()
        {
            XafApplication app = Host.Start();
            ListView view = app.CreateListView("ZPAUDCheckCode_ListView", new CollectionSource(app.CreateObjectSpace(), typeof(ZPAUDCheckCode)), true);
            view.AllowEdit.SetItemValue("Query", false);
            Assert.False(Host.Action(Host.Show(view), "ZPAUDCheckCode_LVVC_SimpleAction").Active.ResultValue);
        }

        [Fact]
        public void ReviewOpinionShowsTheCurrentWorkpaperAsAModalDialog()
        {
            Host.Start();
            Host.LogIn(EnumXAFSHQX.主审);
            ZPPUBAUDGZDG sheet = Host.Create<ZPPUBAUDGZDG>();
            Frame frame = Host.ShowList("ZPPUBXMZYssjd_allZPPUBAUDGZDGs_ListView", typeof(ZPPUBAUDGZDG));
            // With nothing selected the action must open nothing, so the last frame is still the
            // list's own frame.
            Host.Action(frame, "ZPPUBXMZYssjd_GZDGVC_FHYJ_SimpleAction").DoExecute();
            Assert.Same(frame, Host.LastFrame);

            frame.View.SelectedObjects = new[] { sheet };
            Host.Action(frame, "ZPPUBXMZYssjd_GZDGVC_FHYJ_SimpleAction").DoExecute();

            Frame popup = Host.LastFrame;
            Assert.Equal("ZPPUBBZDJSHBase_DetailView", popup.View.Id);
            Assert.Equal(TemplateContext.PopupWindow, popup.Context);
            Assert.Equal(sheet.Oid, ((ZPPUBAUDGZDG)popup.View.CurrentObject).Oid);
            // The popup holds the same record (same Oid) loaded into a separate object space, so
            // it does not work on the list's instance.
            Assert.NotSame(frame.View.ObjectSpace, popup.View.ObjectSpace);
            // A DialogController on the popup frame gives it the accept and cancel actions of a
            // modal dialog.
            Assert.NotNull(popup.GetController<DialogController>());
        }
    }
}
