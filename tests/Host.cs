/*
 * Plays the host's part of a session for the tests. Start clears the static state the module and
 * the tests share, then loads the modules. LogIn and ChooseBook put a user, and a selected project
 * and book, into SecuritySystem and GVar.SVar. Show, ShowList and Action open views and find their
 * actions. Because that state is static, the assembly attribute below turns off parallel test
 * runs.
 */
using System;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.XtraEditors;
using pellavel.Module.pub;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace pellavel.Module.Tests
{
    /// <summary>The host's part, as the application does it: load the modules, log in, choose a project and book.</summary>
    static class Host
    {
        public static XafApplication App { get { return ZpmainRemoteClient.ZPApplication; } }
        /// <summary>
        /// Single fails unless exactly one zperpaudModule is loaded.
        /// </summary>
        public static zperpaudModule Module { get { return App.Modules.OfType<zperpaudModule>().Single(); } }
        public static Frame LastFrame { get { return App.ShowViewStrategy.Frames.Last(); } }
        /// <summary>
        /// Null when no message box has been shown since Start cleared the list.
        /// </summary>
        public static string LastMessage { get { return XtraMessageBox.Shown.LastOrDefault(); } }

        public static XafApplication Start()
        {
            // A new GVar drops the project, book and period that any earlier test chose.
            GVar.SVar = new GVar();
            SecuritySystem.CurrentUserId = null;
            XtraMessageBox.Shown.Clear();
            ZPStandInLog.Calls.Clear();
            ZPUtilsCore.RefreshTables.Clear();
            // Program.LoadModules builds the application. App reads it back from
            // ZpmainRemoteClient.ZPApplication, which ModuleSetupTests checks is the same
            // instance.
            return pellavel.Module.Example.Program.LoadModules();
        }

        public static T Create<T>(IObjectSpace os = null)
        {
            // Without os, each call makes a new object space, so objects from separate Create
            // calls live in separate spaces.
            return (os ?? App.CreateObjectSpace()).CreateObject<T>();
        }

        public static ZPPUBMyUser LogIn(EnumXAFSHQX level)
        {
            ZPPUBMyUser user = Create<ZPPUBMyUser>();
            user.UserName = "张三";
            user.XAFSHQX = level;
            // The user becomes current once its Oid is in SecuritySystem.CurrentUserId; no
            // password step runs.
            SecuritySystem.CurrentUserId = user.Oid;
            return user;
        }

        /// <summary>A project with its port id and company, and its account book with a template group, both selected.</summary>
        public static ZPAUDAccountBook ChooseBook()
        {
            ZPPUBDBCWCX project = Create<ZPPUBDBCWCX>();
            project.Name = "项目甲";
            project.DYPortOid = "PORT-1";
            project.CreateCompany = Create<ZPPUBCompany>();
            project.CreateCompany.Code = "C01";
            ZPAUDAccountBook book = Create<ZPAUDAccountBook>();
            book.ZPPUBMBGroup = Create<ZPPUBMBGroup>();
            ZPPUBCWCXBook cwcxBook = Create<ZPPUBCWCXBook>();
            // The book is tied to the project through a ZPPUBCWCXBook holding the book's Oid as a
            // string and a display name. Tests build export folders from that name and from the
            // project's Name.
            cwcxBook.ZPAUDAccountBookOid = book.Oid.ToString();
            cwcxBook.ZPAUDAccountBookName = "账套2014";
            project.ZPPUBCWCXBooks.Add(cwcxBook);
            GVar.SVar.CurrentZPPUBDBCWCXOid = project.Oid;
            GVar.SVar.CurrentZPAUDAccountBookOid = book.Oid;
            GVar.SVar.CWXMName = project.Name;
            GVar.SVar.CWbookName = cwcxBook.ZPAUDAccountBookName;
            // The period runs from January to December 2014. Tests expect 2014 and 12 in the calls
            // built from it.
            GVar.SVar.ZPAUDAccountBeginYear = 2014;
            GVar.SVar.ZPAUDAccountBeginMonth = 1;
            GVar.SVar.ZPAUDAccountEndYear = 2014;
            GVar.SVar.ZPAUDAccountEndMonth = 12;
            return book;
        }

        public static ZPPUBDBCWCX Project
        {
            // Reloads the chosen project, by the Oid in GVar.SVar, through a newly created object
            // space on each read.
            get { return App.CreateObjectSpace().GetObjectByKey<ZPPUBDBCWCX>(GVar.SVar.CurrentZPPUBDBCWCXOid); }
        }

        public static Frame Show(View view)
        {
            // The view is shown with an empty ShowViewSource (no source frame or action). The new
            // frame is taken to be the last one in the strategy's Frames.
            App.ShowViewStrategy.ShowView(new ShowViewParameters { CreatedView = view }, new ShowViewSource(null, null));
            return LastFrame;
        }

        public static Frame ShowList(string id, Type type)
        {
            IObjectSpace os = App.CreateObjectSpace();
            return Show(App.CreateListView(id, new CollectionSource(os, type), true));
        }

        public static SimpleAction Action(Frame frame, string id)
        {
            // Searches the actions of every controller in the frame. SingleOrDefault gives null
            // when no action has the id and throws when two do.
            return (SimpleAction)frame.Controllers.SelectMany(c => c.Actions).SingleOrDefault(a => a.Id == id);
        }
    }
}
