/*
 * Static helpers the modules share. They reach the application only through
 * ZpmainRemoteClient.ZPApplication and the selection only through GVar.SVar, so both must be set
 * before any helper runs. Each fetch helper opens its own new object space, so objects returned by
 * different calls do not share a space. Module dispatch goes through RunNBFun, which calls one
 * named module's ZP_GetObject, and RunFunAll, which offers a function record to each module's
 * ZPRun_NAV in turn. Lookup failures there are reported by message box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.XtraEditors;

namespace pellavel.Module.pub
{
    public static class ZPUtilsCore
    {
        /// <summary>Types whose tables other open views must reload.</summary>
        public static readonly HashSet<Type> RefreshTables = new HashSet<Type>();

        /// <summary>A view that does not allow edit only serves queries.</summary>
        public static bool Test_QueryView(View view)
        {
            return !view.AllowEdit.ResultValue;
        }
        public static object CurrentObj(View view)
        {
            return view.CurrentObject;
        }
        public static bool ZPTestObjNull(object obj)
        {
            return obj == null;
        }
        /// <summary>A copy of the selection, so the objects can be changed while it is walked.</summary>
        public static IList eSelectedObj(IList selectedObjects)
        {
            // The copy holds the same references, so the source list may change while the copy is
            // walked, but the objects themselves are shared.
            return new ArrayList(selectedObjects);
        }
        public static void SetRefreshTable(Type type)
        {
            RefreshTables.Add(type);
        }
        public static void ZPShowErrMessage(string msg)
        {
            XtraMessageBox.Show(msg, "错误");
        }
        public static void ShowErrMsg(string msg)
        {
            ZPShowErrMessage(msg);
        }
        public static void ShowSuccMsg(string msg)
        {
            XtraMessageBox.Show(msg, "提示");
        }
        public static string ZPObjToString(object obj)
        {
            return obj == null ? string.Empty : obj.ToString();
        }
        public static void SetDialogController(DialogController dc)
        {
            dc.AcceptAction.Caption = "确定";
        }
        public static string Get_View_Name(Type type, EnumDefaultView kind)
        {
            // For example, ZPPUBMyUser with LookupListView gives ZPPUBMyUser_LookupListView.
            return type.Name + "_" + kind;
        }
        /// <summary>The logged-in user's parameters, made when the user has none yet.</summary>
        public static ZPPUBParaUser Get_ZPPUBParaUser()
        {
            // The record belongs to this new object space; it is committed only when it was just
            // made, and a found one is returned untouched.
            IObjectSpace os = ZpmainRemoteClient.ZPApplication.CreateObjectSpace();
            ZPPUBMyUser user = os.GetObjectByKey<ZPPUBMyUser>(SecuritySystem.CurrentUserId);
            ZPPUBParaUser para = os.FindObject<ZPPUBParaUser>(CriteriaOperator.Parse("ZPPUBMyUser=?", user));
            if (para == null)
            {
                para = os.CreateObject<ZPPUBParaUser>();
                para.ZPPUBMyUser = user;
                os.CommitChanges();
            }
            return para;
        }
    }

    public static class ZPUtilsDialogC
    {
        public static void ShowSuccMsg()
        {
            ZPUtilsCore.ShowSuccMsg("操作成功！");
        }
    }

    public static class ZPUtilsView
    {
        /// <summary>Sets every yes/no member of the view's type on obj.</summary>
        public static void DCZP_Set(View view, object obj, bool value)
        {
            // Only members whose type is exactly bool match, so a bool? member is left alone.
            foreach (IMemberInfo member in view.ObjectTypeInfo.Members.Where(m => m.MemberType == typeof(bool)))
            {
                member.SetValue(obj, value);
            }
        }
    }

    public static class ZPUtilsCWXMQX
    {
        /// <summary>The logged-in user's review level; 会计员 when nobody is logged in.</summary>
        public static EnumXAFSHQX Get_SHQ_CWCX()
        {
            ZPPUBMyUser user = ZpmainRemoteClient.ZPApplication.CreateObjectSpace().GetObjectByKey<ZPPUBMyUser>(SecuritySystem.CurrentUserId);
            // A missing user falls back to 会计员, the lowest level.
            return user == null ? EnumXAFSHQX.会计员 : user.XAFSHQX;
        }
    }

    public static class ZPUtilsXaf
    {
        /// <summary>Makes the view a modal popup with OK.</summary>
        public static void ZPPopupDVView(ShowViewParameters svp)
        {
            svp.Context = TemplateContext.PopupWindow;
            svp.TargetWindow = TargetWindow.NewModalWindow;
            DialogController dc = new DialogController();
            ZPUtilsCore.SetDialogController(dc);
            // The controller goes into the parameters so the popup gets the OK action captioned by
            // SetDialogController.
            svp.Controllers.Add(dc);
        }
        public static void ZPPUBBZDJSHBase_Pro(ZPPUBBZDJSHBase obj, ZPPUBMyUser user, EnumXAFSHQX level, EnumAUDDGZT state)
        {
            obj.AuditUser = user;
            // The date is local time at the call; level and state are stored as given, with no
            // check against the user's own level.
            obj.AuditDate = DateTime.Now;
            obj.XAFSHQX = level;
            obj.AUDDGZT = state;
        }
        public static void ListView_Set_NoCriteria(ListView lv, string crit)
        {
            // The fixed key ZPCriteria means a second call replaces the earlier filter instead of
            // adding one, and other keyed criteria stay.
            lv.CollectionSource.Criteria["ZPCriteria"] = CriteriaOperator.Parse(crit);
        }
        public static void ShowObject(IObjectSpace os, object obj, EnumXAFWin win)
        {
            ShowViewParameters svp = new ShowViewParameters();
            svp.CreatedView = ZpmainRemoteClient.ZPApplication.CreateDetailView(os, obj);
            // NAV shows the object in the current window; any other value opens a new window.
            svp.TargetWindow = win == EnumXAFWin.NAV ? TargetWindow.Current : TargetWindow.NewWindow;
            ZpmainRemoteClient.ZPApplication.ShowViewStrategy.ShowView(svp, new ShowViewSource(null, null));
        }
    }

    public static class ZPUtilsDate
    {
        public static string ZPDateToJHStr(DateTime date)
        {
            // Invariant culture keeps the form fixed whatever the locale: month and day are always
            // two digits, and a default DateTime prints as 0001-01-01.
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }

    public static class ZPUtilsFile
    {
        /// <summary>The file's extension without the dot.</summary>
        public static string ZPGetDocExt(FileData file)
        {
            // For report.v2.txt GetExtension gives .txt and the result is txt; a name with no dot
            // gives an empty string.
            return (Path.GetExtension(file.FileName) ?? string.Empty).TrimStart('.');
        }
        /// <summary>The server-tools program beside this one.</summary>
        public static string Test_Svrtools()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZPSvrtools.exe");
        }
        public static string GetBakPath(string xmName, string bookName)
        {
            // For project A and book B this is BakeUpPath, A and B joined by Path.Combine; nothing
            // is created on disk.
            return Path.Combine(ZpmainRemoteClient.BakeUpPath, xmName, bookName);
        }
    }

    public static class ZPUtilsXPO
    {
        public static SortingCollection CodeSorting()
        {
            return new SortingCollection { new SortProperty("Code", SortingDirection.Ascending) };
        }
    }

    public static class ZPUtilsEnum
    {
        public static Type ZPGetClassType(EnumClass cls)
        {
            switch (cls)
            {
                case EnumClass.PUBQSGSBDS: return typeof(ZPPUBQSGSBDS);
                case EnumClass.AudDGMBGroup: return typeof(ZPPUBMBGroup);
                case EnumClass.AudAccountBook: return typeof(ZPAUDAccountBook);
                // AudVoucherSubject and any value outside the other three land on the default.
                default: return typeof(ZPAUDVoucherSubject);
            }
        }
        public static Type ZPGetClassType_Add(EnumClass cls)
        {
            return ZPGetClassType(cls);
        }
        public static string ZPGetZPPUBFunAllSelFun(EnumXAFViewSelFun fun)
        {
            return fun.ToString();
        }
        public static string ZPGetViewID(EnumView view)
        {
            // EnumView.AUDGZDG_ListView gives ZPPUBAUDGZDG_ListView.
            return "ZPPUB" + view;
        }
    }

    public static partial class ZPUtilsaudZT
    {
        public static ZPAUDAccountBook Get_ZPAUDAccountBook()
        {
            // Uses a new object space per call and returns null when no account book has the
            // selected Oid.
            return ZpmainRemoteClient.ZPApplication.CreateObjectSpace().GetObjectByKey<ZPAUDAccountBook>(GVar.SVar.CurrentZPAUDAccountBookOid);
        }
        public static ZPPUBDBCWCX Get_ZPPUBDBCWCX()
        {
            return ZpmainRemoteClient.ZPApplication.CreateObjectSpace().GetObjectByKey<ZPPUBDBCWCX>(GVar.SVar.CurrentZPPUBDBCWCXOid);
        }
        /// <summary>False, after a message, when no account book is selected.</summary>
        public static bool ZPAUDAccountBookOnlyTest(string viewID)
        {
            return ZPSelectedTest(Get_ZPAUDAccountBook(), "你必须先选择“财务查询项目及账套”");
        }
        public static bool ZPAUDAccountBookTest()
        {
            return ZPAUDAccountBookOnlyTest(string.Empty);
        }
        public static bool ZPPUBDBCWCXTest()
        {
            return ZPSelectedTest(Get_ZPPUBDBCWCX(), "你必须先选择“财务查询项目”");
        }
        static bool ZPSelectedTest(object selected, string msg)
        {
            if (selected == null)
            {
                ZPUtilsCore.ZPShowErrMessage(msg);
                return false;
            }
            return true;
        }
        public static ZPPUBMBGroup Get_ZPPUBMBGroup(ZPAUDAccountBook book)
        {
            return book.ZPPUBMBGroup;
        }
        /// <summary>True, after the message, when a view of the AUDZT part is asked for with no account book.</summary>
        public static bool ModelView_Test_Acc_New(string viewID, AppEnumViewSSMK ssmk)
        {
            // && skips the book test, and its message, for any part other than AUDZT.
            return ssmk == AppEnumViewSSMK.AUDZT && !ZPAUDAccountBookOnlyTest(viewID);
        }
    }

    public static class ZPUtilsFun
    {
        public static object ZP_GetObject(EnumDll dll, string funID, params object[] paras)
        {
            return RunNBFun(dll, funID, paras);
        }
        /// <summary>Passes the whole argument array as the first parameter.</summary>
        public static object ZP_GetObjectM(EnumDll dll, string funID, params object[] paras)
        {
            // ZP_GetObjectM(dll, f, a, b) makes p[0] the array {a, b} and leaves the other four
            // parameters null.
            return RunNBFun(dll, funID, new object[] { paras });
        }
        /// <summary>Calls ZP_GetObject of the loaded module of that dll and returns its first result.</summary>
        public static object RunNBFun(EnumDll dll, string funID, params object[] paras)
        {
            string moduleName = dll + "Module";
            // Matching is on the short type name only, so EnumDll.AUD finds the first loaded
            // module named AUDModule in any namespace.
            ModuleBase module = ZpmainRemoteClient.ZPApplication.Modules.OfType<ModuleBase>().FirstOrDefault(m => m.GetType().Name == moduleName);
            if (module == null)
            {
                ZPUtilsCore.ZPShowErrMessage("未加载模块:" + moduleName);
                return null;
            }
            object[] p = new object[5];
            // Missing parameters stay null and any beyond the fifth are dropped: three arguments
            // fill p[0] to p[2].
            Array.Copy(paras, p, Math.Min(paras.Length, p.Length));
            object result1 = null, result2 = null, result3 = null, result4 = null, result5 = null;
            module.ZP_GetObject(funID, p[0], p[1], p[2], p[3], p[4], ref result1, ref result2, ref result3, ref result4, ref result5);
            // The module's true or false return is ignored; a module that does not handle funID
            // leaves result1 null, which is what the caller gets.
            return result1;
        }
        /// <summary>Runs the function record with that Oid through the loaded modules until one handles it.</summary>
        public static void RunFunAll(string oid)
        {
            // new Guid throws on a null or malformed oid before any lookup.
            ZPPUBFunAll fun = ZpmainRemoteClient.ZPApplication.CreateObjectSpace().GetObjectByKey<ZPPUBFunAll>(new Guid(oid));
            if (fun == null)
            {
                ZPUtilsCore.ZPShowErrMessage("未找到功能:" + oid);
                return;
            }
            foreach (ModuleBase module in ZpmainRemoteClient.ZPApplication.Modules.OfType<ModuleBase>())
            {
                // Modules are tried in load order; if none returns true nothing happens and no
                // message is shown.
                if (module.ZPRun_NAV(fun, fun.FunID ?? string.Empty, fun.ViewID, fun.ViewSSMK, null, null, null, null))
                {
                    return;
                }
            }
        }
    }

    public static class ZPUtilsShare
    {
        /// <summary>当期 keeps the period; 本年 is months 1-12 of the end year; 上年 months 1-12 of the year before.</summary>
        public static void GetXAFCWCXNian(EnumXAFNianMode mode, EnumXAFFunNianType nianType, ref ushort syear, ref ushort sMonth, ref ushort eyear, ref ushort eMonth)
        {
            if (nianType == EnumXAFFunNianType.当期)
            {
                return;
            }
            // Example: end year 2014 with 上年 gives 2013 months 1 to 12; with 本年, 2014 months 1 to
            // 12. The incoming start values are overwritten, and 当期 returns before touching
            // anything.
            if (nianType == EnumXAFFunNianType.上年)
            {
                eyear--;
            }
            syear = eyear;
            sMonth = 1;
            eMonth = 12;
        }
    }

    public static class ZPUtilsAudALL
    {
        /// <summary>Criteria for the workpapers of the selected project and account book.</summary>
        public static string Get_Current_CWCX_Account_TJ()
        {
            // The Guids print in their default hyphenated form inside quotes, giving
            // ZPPUBDBCWCX='project Oid' && ZPAUDAccountBookOid='book Oid'.
            return "ZPPUBDBCWCX='" + GVar.SVar.CurrentZPPUBDBCWCXOid + "' && ZPAUDAccountBookOid='" + GVar.SVar.CurrentZPAUDAccountBookOid + "'";
        }
        /// <summary>
        /// Makes a workpaper of the selected project and account book from each chosen template,
        /// by that user, skipping a template whose code already has one in the book.
        /// </summary>
        public static void SJCXDG_SJCX_MBRead(ArrayList templateOids, object userId)
        {
            // All workpapers are made in this one object space and saved by the single commit at
            // the end, so a failure before it saves none of them.
            IObjectSpace os = ZpmainRemoteClient.ZPApplication.CreateObjectSpace();
            ZPPUBDBCWCX project = os.GetObjectByKey<ZPPUBDBCWCX>(GVar.SVar.CurrentZPPUBDBCWCXOid);
            ZPPUBMyUser user = os.GetObjectByKey<ZPPUBMyUser>(userId);
            string bookOid = GVar.SVar.CurrentZPAUDAccountBookOid.ToString();
            foreach (object oid in templateOids)
            {
                ZPPUBGZDGTPLItem template = os.GetObjectByKey<ZPPUBGZDGTPLItem>(oid);
                // An Oid with no template is skipped, as is a template whose Code already has a
                // workpaper in the selected book.
                if (template == null || os.FindObject<ZPPUBAUDGZDG>(CriteriaOperator.Parse("ZPAUDAccountBookOid=? && Code=?", bookOid, template.Code)) != null)
                {
                    continue;
                }
                ZPPUBAUDGZDG sheet = os.CreateObject<ZPPUBAUDGZDG>();
                sheet.ZPPUBDBCWCX = project;
                sheet.ZPAUDAccountBookOid = bookOid;
                sheet.Name = template.Name;
                sheet.Code = template.Code;
                sheet.CreateUser = user;
                sheet.CreateDate = DateTime.Now;
            }
            os.CommitChanges();
        }
    }
}

namespace pellavel.Module.audZT
{
    public static class ZPUtilsSelZT
    {
        public static bool ZPAUDAccountBookTest(string viewID)
        {
            // Forwards to the pub version, which shows the message when no account book is
            // selected.
            return pellavel.Module.pub.ZPUtilsaudZT.ZPAUDAccountBookOnlyTest(viewID);
        }
    }
}
