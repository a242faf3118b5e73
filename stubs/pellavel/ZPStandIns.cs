// Stand-ins for the other modules and features of the application that this module calls and
// that are not part of this project. Each records its call (name and arguments) in
// ZPStandInLog.Calls and prints it; none does the real work.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;

namespace pellavel.Module.pub
{
    public class ZPStandInCall
    {
        public string Name;
        public object[] Args;
        public override string ToString()
        {
            return Name + "(" + string.Join(", ", Args.Select(a => a is Array ? "[" + string.Join(", ", ((Array)a).Cast<object>()) + "]" : Convert.ToString(a))) + ")";
        }
    }

    public static class ZPStandInLog
    {
        public static readonly List<ZPStandInCall> Calls = new List<ZPStandInCall>();

        public static void Record(string name, params object[] args)
        {
            ZPStandInCall call = new ZPStandInCall { Name = name, Args = args };
            Calls.Add(call);
            Console.WriteLine("stand-in: " + call);
        }
    }

    /// <summary>A module of another part of the application: ZP_GetObject is handled, navigation is not.</summary>
    public abstract class ZPStandInModule : ModuleBase
    {
        public override bool ZP_GetObject(string funID, object para1, object para2, object para3, object para4, object para5, ref object result1, ref object result2, ref object result3, ref object result4, ref object result5)
        {
            ZPStandInLog.Record(GetType().Name + ".ZP_GetObject", funID, para1, para2, para3, para4, para5);
            return true;
        }
        public override bool ZPRun_NAV(object curZPPUBFunAll, string funID, string detailViewID, object para1, object para2, object para3, object para4, object para5)
        {
            ZPStandInLog.Record(GetType().Name + ".ZPRun_NAV", curZPPUBFunAll, funID, detailViewID, para1);
            return false;
        }
    }

    public sealed class zperpaudMBModule : ZPStandInModule { }
    public sealed class PUBModule : ZPStandInModule { }
    public sealed class AUDModule : ZPStandInModule { }
    public sealed class AudHYBBModule : ZPStandInModule { }
    public sealed class AUDZTModule : ZPStandInModule { }
    public sealed class DBModule : ZPStandInModule { }

    public static class ZPUtilsFunOpen
    {
        public static void Open_YJZB_Pro(bool para) { ZPStandInLog.Record("Open_YJZB_Pro", para); }
        public static void Open_ZLFX_All_Pro(bool para) { ZPStandInLog.Record("Open_ZLFX_All_Pro", para); }
        public static void OpenSC_HYBBSC_Pro(object obj, bool para, string str) { ZPStandInLog.Record("OpenSC_HYBBSC_Pro", obj, para, str); }
        public static void Open_YJZX_Pro(bool para) { ZPStandInLog.Record("Open_YJZX_Pro", para); }
        public static void ZPPUBDBCWCX_DV_Pro() { ZPStandInLog.Record("ZPPUBDBCWCX_DV_Pro"); }
        public static void Open_XSGDZ_Pro(EnumXAFShowForm showForm) { ZPStandInLog.Record("Open_XSGDZ_Pro", showForm); }
        public static void DQXMZT_GZJL_DR() { ZPStandInLog.Record("DQXMZT_GZJL_DR"); }
        public static void DQXM_ZT_DC(bool para, ZPPUBDBCWCX project) { ZPStandInLog.Record("DQXM_ZT_DC", para, project); }
    }

    public static class ZPUtilsDGFile
    {
        public static void Doc_DR_Pro(string selStr, object para, IObjectSpace os, XPCollection<ZPPUBAUDGZDG> sheets, ITypeInfo typeInfo, string listViewID)
        {
            ZPStandInLog.Record("Doc_DR_Pro", selStr, para, os, sheets.ToList(), typeInfo.Type, listViewID);
        }
        /// <summary>Returns the file name it got.</summary>
        public static string Doc_DC_Pro(XPCollection<ZPPUBAUDGZDG> sheets, ITypeInfo typeInfo, string fileName, bool para)
        {
            ZPStandInLog.Record("Doc_DC_Pro", sheets.ToList(), typeInfo.Type, fileName, para);
            return fileName;
        }
    }

    public static class ZPSQliteDR
    {
        public static void BJ_DR_pro(ref string dirPath, bool para1, bool para2, EnumXAFDRMode mode)
        {
            ZPStandInLog.Record("BJ_DR_pro", dirPath, para1, para2, mode);
        }
    }

    public static class ZPUtils_JSPT_XMDR
    {
        public static void ZPPUBDBCWCX_DR_XML(ZPPUB_JSPTJH_Sel sel, bool para1, bool para2)
        {
            ZPStandInLog.Record("ZPPUBDBCWCX_DR_XML", sel, para1, para2);
        }
        /// <summary>The selected project.</summary>
        public static ZPPUBDBCWCX Get_JSPT_XM()
        {
            return ZPUtilsaudZT.Get_ZPPUBDBCWCX();
        }
    }

    public static class ZPUtilsAudCX
    {
        public static bool ZPPUBXMZYgzdg_CalOK()
        {
            ZPStandInLog.Record("ZPPUBXMZYgzdg_CalOK");
            return false;
        }
    }

    public static class ZPUtilsQT
    {
        public static void CurRootViewRefresh() { ZPStandInLog.Record("CurRootViewRefresh"); }
    }

    public static partial class ZPUtilsaudZT
    {
        public static void DQXMZT_GZJL_DC() { ZPStandInLog.Record("DQXMZT_GZJL_DC"); }
    }

    /// <summary>The desktop's folder window: Mono here cannot open one.</summary>
    public static class ZPUtils
    {
        public static void ShowDir(string dirPath) { ZPStandInLog.Record("ShowDir", dirPath); }
    }
}
