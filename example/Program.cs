/*
 * Everything runs in one object space: setup, a user, a project and an account book, two
 * workpapers and one evidence file, saved by a single commit. The new project and book Oids go
 * into GVar.SVar before any helper reads them. The workpaper list then opens in a fresh object
 * space, every row is selected, and the action captioned 批量复核 runs. Each workpaper's state, review
 * user and date are printed. Last, zperpaudModule's ZPRun_NAV gets JSPT_DGDC_Pro, the newest frame
 * is taken as the dialog, and that dialog is accepted.
 */
using System;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.BaseImpl;
using pellavel.Module.pub;

namespace pellavel.Module.Example
{
    /// <summary>
    /// The host's part, as the application does it: load the module, log in, choose a project and
    /// book, review the workpaper list, then export the workpapers through the navigation dialog.
    /// Usage: example.exe BACKUP_FOLDER
    /// </summary>
    public static class Program
    {
        /// <summary>Loads zperpaudModule and the modules of the application's other parts.</summary>
        public static XafApplication LoadModules()
        {
            XafApplication app = new XafApplication();
            app.Modules.Add(new zperpaudModule());
            app.Modules.Add(new PUBModule());
            app.Modules.Add(new AUDModule());
            app.Modules.Add(new AudHYBBModule());
            app.Modules.Add(new AUDZTModule());
            app.Modules.Add(new DBModule());
            // Setup runs after every Add, so each module is already in app.Modules, the list that
            // RunNBFun and RunFunAll later search by type name.
            app.Setup();
            return app;
        }

        static void Main(string[] args)
        {
            // Set before anything builds a backup path, since GetBakPath joins onto this folder;
            // with no argument this line throws before any setup.
            ZpmainRemoteClient.BakeUpPath = args[0];
            XafApplication app = LoadModules();
            IObjectSpace os = app.CreateObjectSpace();

            ZPPUBMyUser user = os.CreateObject<ZPPUBMyUser>();
            user.UserName = "李审";
            user.XAFSHQX = EnumXAFSHQX.主审;
            // Helpers look this user up by key in new object spaces, which only see the user after
            // the commit further down.
            SecuritySystem.CurrentUserId = user.Oid;

            ZPPUBDBCWCX project = os.CreateObject<ZPPUBDBCWCX>();
            project.Name = "示例项目";
            project.DYPortOid = "P-2014-001";
            project.CreateCompany = os.CreateObject<ZPPUBCompany>();
            project.CreateCompany.Code = "001";
            ZPAUDAccountBook book = os.CreateObject<ZPAUDAccountBook>();
            GVar.SVar.CurrentZPPUBDBCWCXOid = project.Oid;
            GVar.SVar.CurrentZPAUDAccountBookOid = book.Oid;
            GVar.SVar.ZPAUDAccountEndYear = 2014;
            GVar.SVar.ZPAUDAccountEndMonth = 12;

            foreach (string name in new[] { "货币资金", "应收账款" })
            {
                ZPPUBAUDGZDG sheet = os.CreateObject<ZPPUBAUDGZDG>();
                sheet.ZPPUBDBCWCX = project;
                // Stored as text because the workpaper keeps the book Oid as a string; the
                // criteria in ZPUtilsAudALL compare against Guid.ToString() in the same way.
                sheet.ZPAUDAccountBookOid = book.Oid.ToString();
                sheet.Name = name;
                sheet.CreateUser = user;
                sheet.CreateDate = DateTime.Now;
            }
            ZPPUBGZDG_SJZJ evidence = os.CreateObject<ZPPUBGZDG_SJZJ>();
            evidence.Name = "银行对账单";
            evidence.File = new FileData(project.Session) { FileName = "银行对账单.txt", Content = System.Text.Encoding.UTF8.GetBytes("余额 1000.00") };
            os.FindObject<ZPPUBAUDGZDG>(DevExpress.Data.Filtering.CriteriaOperator.Parse("Name=?", "货币资金")).ZPPUBGZDG_SJZJs.Add(evidence);
            os.CommitChanges();

            ListView list = app.CreateListView("ZPPUBXMZYssjd_allZPPUBAUDGZDGs_ListView", new CollectionSource(app.CreateObjectSpace(), typeof(ZPPUBAUDGZDG)), true);
            app.ShowViewStrategy.ShowView(new ShowViewParameters { CreatedView = list }, new ShowViewSource(null, null));
            // Every listed workpaper is selected so the review action covers them all.
            list.SelectedObjects = list.CollectionSource.List;
            // Frames.Last() is the frame of the list just shown; Single throws unless exactly one
            // action has that caption.
            SimpleAction review = (SimpleAction)app.ShowViewStrategy.Frames.Last().GetController<ZPPUBXMZYssjd_GZDGVC>().Actions.Single(a => a.Caption == "批量复核");
            review.DoExecute();
            foreach (ZPPUBAUDGZDG sheet in list.CollectionSource.List)
            {
                Console.WriteLine("批量复核: " + sheet.Name + " " + sheet.AUDDGZT + " " + sheet.AuditUser + " " + ZPUtilsDate.ZPDateToJHStr(sheet.AuditDate));
            }

            app.Modules.OfType<zperpaudModule>().Single().ZPRun_NAV(null, EnumXAFViewSelFun.JSPT_DGDC_Pro.ToString(), string.Empty, AppEnumViewSSMK.PUB, null, null, null, null);
            Frame dialog = app.ShowViewStrategy.Frames.Last();
            ((ZPPUB_JSPTJH_Sel)dialog.View.CurrentObject).SelDBDefine = project;
            // SelDBDefine is set before OK so the accepted dialog carries the project.
            dialog.GetController<DialogController>().AcceptAction.DoExecute();
        }
    }
}
