/*
 * Gives every module five hooks that do nothing by default, so helpers can call them across all
 * loaded modules and move on when one answers false or null. pellavelCoreModule's Setup stores the
 * application in ZpmainRemoteClient.ZPApplication, through which the static helpers create object
 * spaces. GVar.SVar holds the one shared selection of project, book and period.
 */
using System;
using System.Collections;
using DevExpress.ExpressApp;
using pellavel.Module.pub;

namespace pellavel.Module
{
    /// <summary>
    /// Base of the application's modules. The application calls these members on every loaded
    /// module; a module that does not handle a call answers false or null.
    /// </summary>
    public class ModuleBase : DevExpress.ExpressApp.ModuleBase
    {
        public bool isXml;
        public int CurVersionNum;

        /// <summary>
        /// RunNBFun passes at most five parameters here and keeps only result1; a module that
        /// handles funID fills the refs and returns true.
        /// </summary>
        public virtual bool ZP_GetObject(string funID, object para1, object para2, object para3, object para4, object para5, ref object result1, ref object result2, ref object result3, ref object result4, ref object result5)
        {
            return false;
        }
        public virtual bool ZPObject_Del_Pro(DevExpress.ExpressApp.View View)
        {
            return false;
        }
        public virtual View ZPSel_View(string funID, string listViewID, string criteriaStr, object para1, object para2, object para3, object para4, object para5)
        {
            return null;
        }
        public virtual ArrayList ZPSel_DualList(string funID, object para1, object para2, object para3, object para4, object para5)
        {
            return null;
        }
        /// <summary>
        /// RunFunAll stops at the first module that returns true, so this false default lets the
        /// search go on.
        /// </summary>
        public virtual bool ZPRun_NAV(object curZPPUBFunAll, string funID, string detailViewID, object para1, object para2, object para3, object para4, object para5)
        {
            return false;
        }
    }

    public sealed class pellavelCoreModule : ModuleBase
    {
        public override void Setup(XafApplication application)
        {
            base.Setup(application);
            // Until this line runs, ZPApplication is null, and every helper that creates an object
            // space through it would throw.
            ZpmainRemoteClient.ZPApplication = application;
        }
    }

    public sealed class zperpshareModule : ModuleBase
    {
    }
}

namespace pellavel.Module.pub
{
    public static class ZpmainRemoteClient
    {
        public static XafApplication ZPApplication;
        public static string BakeUpPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BakeUp");
        public static EnumXAF XAFVer = EnumXAF.标准版;
    }

    /// <summary>
    /// The session's selection: the host's log-in and project/book choice set it.
    /// </summary>
    public class GVar
    {
        /// <summary>
        /// One static instance shared by the whole process; its fields are plain public fields with
        /// no locking.
        /// </summary>
        public static GVar SVar = new GVar();

        public Guid CurrentZPAUDAccountBookOid;
        public Guid CurrentZPPUBDBCWCXOid;
        public ushort ZPAUDAccountBeginYear;
        public ushort ZPAUDAccountBeginMonth;
        public ushort ZPAUDAccountEndYear;
        public ushort ZPAUDAccountEndMonth;
        public string UserMACBS = Environment.MachineName;
        public string CWXMName;
        public string CWbookName;
    }
}
