/*
 * Answers lookup, dual-list and navigation requests for audit account-book work, as an application
 * module. ZPSel_View and ZPSel_DualList read a selection enum from para1, the edited object from
 * para2 and its ITypeInfo from para3. They find the year and account book by looking up members by
 * name, build a criteria string, and return either a filtered lookup view or a list of display
 * strings. ZPRun_NAV dispatches first on funID, then on detailViewID, then on the ZPPUBFunAll
 * record's function type. Most paths first check the current account book or project held in the
 * global GVar.SVar state, and several open dialogs whose accept handlers below do the chosen work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.DC;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Xpo;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo.DB;
using System.IO;
using pellavel.Module.pub;
using pellavel.Module.audZT;
namespace pellavel.Module.pub {
    public sealed class zperpaudModule : ModuleBase {
        /// <summary>
        /// Container for designer components; Dispose releases it only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components;

        public zperpaudModule() {
            // Adds the three modules this one depends on to RequiredModuleTypes.
            InitializeComponent();
            isXml = true;
            CurVersionNum = 201411280;
        }

        protected override IEnumerable<Type> GetRegularTypes() {
            return null;
        }

        /// <summary>
        /// Declares exactly these three types as exported by the module.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<Type> GetDeclaredExportedTypes() {
            return new Type[] { typeof(ZPPUBParaUser_SelDVVC), typeof(ZPPUBXMZYssjd_GZDGVC), typeof(ZPAUDCheckCode_LVVC) };
        }

        /// <summary>
        /// Handles no function ID: it returns false for every call and leaves all five ref results
        /// as the caller passed them.
        /// </summary>
        public override bool ZP_GetObject(string funID, object para1, object para2, object para3, object para4, object para5, ref object result1, ref object result2, ref object result3, ref object result4, ref object result5) {
            return false;
        }
        /// <summary>
        /// Performs no deletion for any view and returns false.
        /// </summary>
        public override bool ZPObject_Del_Pro(DevExpress.ExpressApp.View View) {
            return false;
        }

        /// <summary>
        /// Builds the selection view for a ButtonEdit or DualList editor. para4 is read only in the
        /// 底稿代码集合 case. Each path creates its own object space and returns either a lookup list
        /// view narrowed by a criteria string or, in one case, a detail view. A failed check
        /// returns null, and so does any other funID.
        /// </summary>
        public override View ZPSel_View(string funID, string listViewID, string criteriaStr, object para1, object para2, object para3, object para4, object para5) {
            ListView lv = null;
            //查询并选择
            if (funID == "ButtonEdit") {
                // para1 to para3 are cast without checks, so they must hold the selection enum,
                // the edited object and its type info.
                EnumSingleSel sel = (EnumSingleSel)para1;
                ZPLiteBase Info = (ZPLiteBase)para2;
                ITypeInfo TypeInfo = (ITypeInfo)para3;

                IObjectSpace Sel_objectSpace = this.Application.CreateObjectSpace();
                if (sel == EnumSingleSel.科目代码) {
                    // In the ButtonEdit branch this account book check, made against the list view
                    // ID, guards every selection except 底稿代码集合.
                    if (!ZPUtilsaudZT.ZPAUDAccountBookOnlyTest(listViewID)) {
                        return null;
                    }
                    // Reads the account book chosen globally by its Oid; without it no template
                    // group can be found, so the lookup is abandoned.
                    ZPAUDAccountBook zpAUDAccountBook = Sel_objectSpace.GetObjectByKey<ZPAUDAccountBook>(GVar.SVar.CurrentZPAUDAccountBookOid);
                    if (zpAUDAccountBook == null) {
                        return null;
                    }
                    // The template group's subject template master must be set and have a
                    // non-empty Oid; otherwise the user gets an error message and no view is
                    // shown.
                    if (ZPUtilsaudZT.Get_ZPPUBMBGroup(zpAUDAccountBook).ZPPUBSubjectTPLMaster == null || ZPUtilsaudZT.Get_ZPPUBMBGroup(zpAUDAccountBook).ZPPUBSubjectTPLMaster.Oid == System.Guid.Empty) {
                        ZPUtilsCore.ZPShowErrMessage("请先执行【工作模版组合】，选择“科目对照模版”");
                        return null;
                    }
                    // Example: a master with Oid M gives ZPPUBSubjectTPLMaster.Oid='M', so only
                    // items of that template are listed.
                    string crit = "ZPPUBSubjectTPLMaster.Oid='" + ZPUtilsaudZT.Get_ZPPUBMBGroup(zpAUDAccountBook).ZPPUBSubjectTPLMaster.Oid.ToString() + "'";
                    CollectionSourceBase cs = new DevExpress.ExpressApp.CollectionSource(Sel_objectSpace, typeof(ZPPUBSubjectTPLItem));
                    lv = ZpmainRemoteClient.ZPApplication.CreateListView("ZPPUBSubjectTPLItem_LookupListView", cs, true);
                    ZPUtilsXaf.ListView_Set_NoCriteria(lv, crit);
                    return lv;
                }// subject
                else if (sel == EnumSingleSel.底稿代码集合) {
                    // Creates a new object in the selection object space, of the class type
                    // ZPGetClassType_Add returns for PUBQSGSBDS, to be edited in a detail view
                    // instead of picked from a list.
                    ZPPUBQSGSBDS zpPUBQSGSBDS = (ZPPUBQSGSBDS)Sel_objectSpace.CreateObject(ZPUtilsEnum.ZPGetClassType_Add(EnumClass.PUBQSGSBDS));
                    // ToString is called on para4, so para4 must be non-null here; its text
                    // becomes BDS.
                    zpPUBQSGSBDS.BDS = para4.ToString();
                    // A BDS containing the literal 底稿 selects AudLJ_MBModel3. Otherwise, an edited
                    // type equal to the AudDGMBGroup class type selects AudLJ_GZDG_Init. Any other
                    // case keeps the object's default mode.
                    if (zpPUBQSGSBDS.BDS.Contains("底稿")) {
                        zpPUBQSGSBDS.AudQSMBBDSLX = EnumAudQSMBBDSLX.AudLJ_MBModel3;
                    }
                    else if (TypeInfo.Type == ZPUtilsEnum.ZPGetClassType(EnumClass.AudDGMBGroup)) {
                        zpPUBQSGSBDS.AudQSMBBDSLX = EnumAudQSMBBDSLX.AudLJ_GZDG_Init;
                    }

                    // This path returns a detail view for the new object; the other paths return
                    // list views.
                    return ZpmainRemoteClient.ZPApplication.CreateDetailView(Sel_objectSpace, "ZPPUBQSGSBDS_DetailView", true, zpPUBQSGSBDS);
                }
                else {
                    if (!ZPUtilsaudZT.ZPAUDAccountBookOnlyTest(listViewID)) {
                        return null;
                    }
                    // Year defaults to the global end year. The first of End_Year, Year and
                    // Begin_Year that the edited type has replaces it. Its value is unboxed to
                    // ushort, so that member must hold a ushort.
                    ushort year = GVar.SVar.ZPAUDAccountEndYear;
                    IMemberInfo mi = TypeInfo.FindMember("End_Year");
                    if (mi == null) { mi = TypeInfo.FindMember("Year"); }
                    if (mi == null) { mi = TypeInfo.FindMember("Begin_Year"); }
                    if (mi != null) {
                        year = (ushort)(mi.GetValue(Info));
                    }
                    ZPLiteBase Sel_zpAUDAccountBook = null;
                    // CXZPAUDAccountBook is tried first, then CXZPAUDAccountBook1 and
                    // CXZPAUDAccountBook2. For 查询插入集合2, CXZPAUDAccountBook2 is used even when
                    // CXZPAUDAccountBook exists.
                    IMemberInfo mi_Sel_zpAUDAccountBook = TypeInfo.FindMember("CXZPAUDAccountBook");
                    if (sel == EnumSingleSel.查询插入集合2) {
                        mi_Sel_zpAUDAccountBook = TypeInfo.FindMember("CXZPAUDAccountBook2");
                    }
                    else {
                        if (mi_Sel_zpAUDAccountBook == null) {
                            mi_Sel_zpAUDAccountBook = TypeInfo.FindMember("CXZPAUDAccountBook1");
                        }
                        if (mi_Sel_zpAUDAccountBook == null) {
                            mi_Sel_zpAUDAccountBook = TypeInfo.FindMember("CXZPAUDAccountBook2");
                        }
                    }
                    // A found member's value is used even when it is null, in which case the
                    // global fallback below takes over. The Oid-string member is tried only when
                    // none of those members exists.
                    if (mi_Sel_zpAUDAccountBook != null) {
                        Sel_zpAUDAccountBook = (ZPLiteBase)(mi_Sel_zpAUDAccountBook.GetValue(Info));
                    }
                    else {
                        mi_Sel_zpAUDAccountBook = TypeInfo.FindMember("ZPAUDAccountBookOid");
                        if (mi_Sel_zpAUDAccountBook != null) {
                            // A null or empty string skips the lookup. A non-empty one must be in
                            // a form the Guid constructor accepts, or the constructor throws
                            // FormatException.
                            string szpAUDAccountBookOid = (string)(mi_Sel_zpAUDAccountBook.GetValue(Info));
                            if (!string.IsNullOrEmpty(szpAUDAccountBookOid)) {
                                // Loads by key through the underlying XPO session, so the object
                                // space must be an XPObjectSpace.
                                Sel_zpAUDAccountBook = (ZPLiteBase)(((XPObjectSpace)Sel_objectSpace).Session.GetObjectByKey(ZPUtilsEnum.ZPGetClassType_Add(EnumClass.AudAccountBook), new Guid(szpAUDAccountBookOid)));
                            }
                        }
                    }
                    // The last fallback is the globally current account book; if that is also
                    // missing, no view is built.
                    if (Sel_zpAUDAccountBook == null) {
                        Sel_zpAUDAccountBook = ZPUtilsaudZT.Get_ZPAUDAccountBook();
                    }
                    if (Sel_zpAUDAccountBook == null) {
                        return null;
                    }
                    // Extra filter chosen by the selection mode. Modes not listed add nothing,
                    // leaving only the account book and year filters.
                    string strWhere = string.Empty;
                    if (sel == EnumSingleSel.查询插入集合_文本类) {
                        strWhere = "WBBZ=True";
                    }
                    else if (sel == EnumSingleSel.查询插入集合_数量类) {
                        strWhere = "SLBZ=True";
                    }
                    else if (sel == EnumSingleSel.查询插入集合_辅助核算类) {
                        // When the edited type has a CheckModel member, its enum's integer value
                        // names the flag column: a value of 3 gives Check3=true. Without that
                        // member no filter is added.
                        EnumAudCheckModel CheckModel = EnumAudCheckModel.AudCheckCode5;
                        IMemberInfo mi_CheckModel = TypeInfo.FindMember("CheckModel");
                        if (mi_CheckModel != null) {
                            CheckModel = (EnumAudCheckModel)(mi_CheckModel.GetValue(Info));
                            strWhere = "Check" + ((int)CheckModel).ToString() + "=true";
                        }
                    }
                    else if (sel == EnumSingleSel.查询插入集合1) {
                        // Mode 1 keeps rows with CheckCount above 0, and mode 2 those with at
                        // least two.
                        strWhere = "CheckCount>0";
                    }
                    else if (sel == EnumSingleSel.查询插入集合2) {
                        strWhere = "CheckCount>1";
                    }

                    // Example: account book Oid G, year 2013 and mode 查询插入集合1 give
                    // ZPAUDAccountBook.Oid='G' && Year=2013 && CheckCount>0.
                    string crit = "ZPAUDAccountBook.Oid='" + Sel_zpAUDAccountBook.Oid.ToString() + "' && Year=" + year.ToString();
                    if (!string.IsNullOrEmpty(strWhere)) {
                        crit += " && " + strWhere;
                    }
                    // Lists voucher subjects of the class type ZPGetClassType_Add returns for
                    // AudVoucherSubject, shown through the ZPAUDVoucherSubject lookup list view.
                    CollectionSourceBase cs = new DevExpress.ExpressApp.CollectionSource(Sel_objectSpace, ZPUtilsEnum.ZPGetClassType_Add(EnumClass.AudVoucherSubject));
                    lv = ZpmainRemoteClient.ZPApplication.CreateListView("ZPAUDVoucherSubject_LookupListView", cs, true);
                    ZPUtilsXaf.ListView_Set_NoCriteria(lv, crit);
                    return lv;
                }
            }
            else if (funID == "DualList") {
                // The DualList path repeats the ButtonEdit logic with EnumDualList values. 科目对照明细
                // lists subject template items, and every other value lists voucher subjects for
                // the resolved account book and year.
                EnumDualList sel = (EnumDualList)para1;
                ZPLiteBase Info = (ZPLiteBase)para2;
                ITypeInfo TypeInfo = (ITypeInfo)para3;

                IObjectSpace Sel_objectSpace = this.Application.CreateObjectSpace();
                if (sel == EnumDualList.科目对照明细) {
                    if (!ZPUtilsaudZT.ZPAUDAccountBookOnlyTest(listViewID)) {
                        return null;
                    }
                    // As in the ButtonEdit path, the account book comes from the global current
                    // Oid.
                    ZPAUDAccountBook zpAUDAccountBook = Sel_objectSpace.GetObjectByKey<ZPAUDAccountBook>(GVar.SVar.CurrentZPAUDAccountBookOid);
                    if (ZPUtilsaudZT.Get_ZPPUBMBGroup(zpAUDAccountBook).ZPPUBSubjectTPLMaster == null || ZPUtilsaudZT.Get_ZPPUBMBGroup(zpAUDAccountBook).ZPPUBSubjectTPLMaster.Oid == System.Guid.Empty) {
                        ZPUtilsCore.ZPShowErrMessage("请先执行【工作模版组合】，选择“科目对照模版”");
                        return null;
                    }
                    string crit = "ZPPUBSubjectTPLMaster.Oid='" + ZPUtilsaudZT.Get_ZPPUBMBGroup(zpAUDAccountBook).ZPPUBSubjectTPLMaster.Oid.ToString() + "'";
                    CollectionSourceBase cs = new DevExpress.ExpressApp.CollectionSource(Sel_objectSpace, typeof(ZPPUBSubjectTPLItem));
                    lv = ZpmainRemoteClient.ZPApplication.CreateListView("ZPPUBSubjectTPLItem_LookupListView", cs, true);
                    ZPUtilsXaf.ListView_Set_NoCriteria(lv, crit);
                    return lv;
                }// subject
                else {
                    if (!ZPUtilsaudZT.ZPAUDAccountBookOnlyTest(listViewID)) {
                        return null;
                    }
                    // Same member order for the year as in the ButtonEdit path: End_Year, then
                    // Year, then Begin_Year.
                    ushort year = GVar.SVar.ZPAUDAccountEndYear;
                    IMemberInfo mi = TypeInfo.FindMember("End_Year");
                    if (mi == null) { mi = TypeInfo.FindMember("Year"); }
                    if (mi == null) { mi = TypeInfo.FindMember("Begin_Year"); }
                    if (mi != null) {
                        year = (ushort)(mi.GetValue(Info));
                    }
                    ZPLiteBase Sel_zpAUDAccountBook = null;
                    // Same account book member order as above, with 查询插入集合2 going straight to
                    // CXZPAUDAccountBook2.
                    IMemberInfo mi_Sel_zpAUDAccountBook = TypeInfo.FindMember("CXZPAUDAccountBook");
                    if (sel == EnumDualList.查询插入集合2) {
                        mi_Sel_zpAUDAccountBook = TypeInfo.FindMember("CXZPAUDAccountBook2");
                    }
                    else {
                        if (mi_Sel_zpAUDAccountBook == null) {
                            mi_Sel_zpAUDAccountBook = TypeInfo.FindMember("CXZPAUDAccountBook1");
                        }
                        if (mi_Sel_zpAUDAccountBook == null) {
                            mi_Sel_zpAUDAccountBook = TypeInfo.FindMember("CXZPAUDAccountBook2");
                        }
                    }
                    if (mi_Sel_zpAUDAccountBook != null) {
                        Sel_zpAUDAccountBook = (ZPLiteBase)(mi_Sel_zpAUDAccountBook.GetValue(Info));
                    }
                    else {
                        mi_Sel_zpAUDAccountBook = TypeInfo.FindMember("ZPAUDAccountBookOid");
                        if (mi_Sel_zpAUDAccountBook != null) {
                            string szpAUDAccountBookOid = (string)(mi_Sel_zpAUDAccountBook.GetValue(Info));
                            if (!string.IsNullOrEmpty(szpAUDAccountBookOid)) {
                                Sel_zpAUDAccountBook = (ZPLiteBase)(((XPObjectSpace)Sel_objectSpace).Session.GetObjectByKey(ZPUtilsEnum.ZPGetClassType_Add(EnumClass.AudAccountBook), new Guid(szpAUDAccountBookOid)));
                            }
                        }
                    }
                    if (Sel_zpAUDAccountBook == null) {
                        Sel_zpAUDAccountBook = ZPUtilsaudZT.Get_ZPAUDAccountBook();
                    }
                    // Same filter per mode as the ButtonEdit path, keyed on EnumDualList values.
                    string strWhere = string.Empty;
                    if (sel == EnumDualList.查询插入集合_文本类) {
                        strWhere = "WBBZ=True";
                    }
                    else if (sel == EnumDualList.查询插入集合_数量类) {
                        strWhere = "SLBZ=True";
                    }
                    else if (sel == EnumDualList.查询插入集合_辅助核算类) {
                        EnumAudCheckModel CheckModel = EnumAudCheckModel.AudCheckCode5;
                        IMemberInfo mi_CheckModel = TypeInfo.FindMember("CheckModel");
                        if (mi_CheckModel != null) {
                            CheckModel = (EnumAudCheckModel)(mi_CheckModel.GetValue(Info));
                            strWhere = "Check" + ((int)CheckModel).ToString() + "=true";
                        }
                    }
                    else if (sel == EnumDualList.查询插入集合1) {
                        strWhere = "CheckCount>0";
                    }
                    else if (sel == EnumDualList.查询插入集合2) {
                        strWhere = "CheckCount>1";
                    }

                    string crit = "ZPAUDAccountBook.Oid='" + Sel_zpAUDAccountBook.Oid.ToString() + "' && Year=" + year.ToString();
                    if (!string.IsNullOrEmpty(strWhere)) {
                        crit += " && " + strWhere;
                    }
                    CollectionSourceBase cs = new DevExpress.ExpressApp.CollectionSource(Sel_objectSpace, ZPUtilsEnum.ZPGetClassType_Add(EnumClass.AudVoucherSubject));
                    lv = ZpmainRemoteClient.ZPApplication.CreateListView("ZPAUDVoucherSubject_LookupListView", cs, true);
                    ZPUtilsXaf.ListView_Set_NoCriteria(lv, crit);
                    return lv;
                }
            }
            // Reached only for a funID other than ButtonEdit and DualList, because every path
            // inside those returns; lv is still null here.
            return lv;
        }
        /// <summary>
        /// Builds the display strings for a dual-list editor from the same inputs as ZPSel_View,
        /// one string per matching record in code order. The list is empty when a check fails or no
        /// branch matches. It is null when no account book is found in the subject-template and
        /// DualListSelKM paths, so callers must accept both an empty list and null.
        /// </summary>
        public override System.Collections.ArrayList ZPSel_DualList(string funID, object para1, object para2, object para3, object para4, object para5) {
            System.Collections.ArrayList arrayList = new System.Collections.ArrayList();

            EnumDualList sel = (EnumDualList)para1;
            ZPLiteBase Info = (ZPLiteBase)para2;
            ITypeInfo TypeInfo = (ITypeInfo)para3;

            // Object space used by the DualListSelKM path; the other paths replace it with one
            // from ZpmainRemoteClient.ZPApplication.
            IObjectSpace Sel_objectSpace = this.Application.CreateObjectSpace();
            string crit = string.Empty;
            // When the edited object has a JTCZFS member set to anything other than 首次建立集合, the
            // mode is forced to 科目对照明细 whatever para1 held.
            IMemberInfo mi = TypeInfo.FindMember("JTCZFS");
            if (mi != null) {
                if ((EnumJTCZFS)(mi.GetValue(Info)) != EnumJTCZFS.首次建立集合) {
                    sel = EnumDualList.科目对照明细;
                }
            }
            // Branch order matters: 科目对照明细 is tested first, then the funID DualListSelKM, and only
            // then the remaining sel values. With that funID, the later sel branches are never
            // reached.
            if (sel == EnumDualList.科目对照明细) {
                if (!ZPUtilsaudZT.ZPAUDAccountBookOnlyTest(string.Empty)) {
                    return arrayList;
                }
                // Here the account book comes from ZPUtilsaudZT.Get_ZPAUDAccountBook rather than
                // the global Oid, and a missing one returns null rather than an empty list.
                ZPAUDAccountBook zpAUDAccountBook = ZPUtilsaudZT.Get_ZPAUDAccountBook();
                if (zpAUDAccountBook == null) {
                    return null;
                }
                if (ZPUtilsaudZT.Get_ZPPUBMBGroup(zpAUDAccountBook).ZPPUBSubjectTPLMaster == null || ZPUtilsaudZT.Get_ZPPUBMBGroup(zpAUDAccountBook).ZPPUBSubjectTPLMaster.Oid == System.Guid.Empty) {
                    ZPUtilsCore.ZPShowErrMessage("请先执行【工作模版组合】，选择“科目对照模版”");
                    return arrayList;
                }

                Sel_objectSpace = ZpmainRemoteClient.ZPApplication.CreateObjectSpace();
                crit = "ZPPUBSubjectTPLMaster.Oid='" + ZPUtilsaudZT.Get_ZPPUBMBGroup(zpAUDAccountBook).ZPPUBSubjectTPLMaster.Oid.ToString() + "'";
                // Each item contributes its FullName in ascending Code order: items coded 1001 and
                // 1002 give their two full names in that order.
                XPCollection<ZPPUBSubjectTPLItem> xpc = new XPCollection<ZPPUBSubjectTPLItem>(((XPObjectSpace)(Sel_objectSpace)).Session, CriteriaOperator.Parse(crit), new SortProperty("Code", SortingDirection.Ascending));
                foreach (ZPPUBSubjectTPLItem subject in xpc) {
                    arrayList.Add(subject.FullName);
                }
            }// subject
            else if (funID== "DualListSelKM") {
                if (!ZPUtilsaudZT.ZPAUDAccountBookOnlyTest(string.Empty)) {
                    return arrayList;
                }
                ushort year = GVar.SVar.ZPAUDAccountEndYear;
                mi = TypeInfo.FindMember("End_Year");
                if (mi == null) { mi = TypeInfo.FindMember("Year"); }
                if (mi == null) { mi = TypeInfo.FindMember("Begin_Year"); }
                if (mi != null) {
                    year = (ushort)(mi.GetValue(Info));
                }
                else {
                    // AttenAnnual is the last member tried. Convert.ToUInt16 takes numeric or
                    // numeric-string values. A value it cannot convert leaves the global end year,
                    // because the exception is swallowed; "2014" gives 2014, while "abc" keeps the
                    // global year.
                    mi = TypeInfo.FindMember("AttenAnnual");
                    if (mi != null) {
                        try {
                            year = Convert.ToUInt16(mi.GetValue(Info));
                        }
                        catch { }
                    }
                }
                ZPAUDAccountBook Sel_zpAUDAccountBook = null;
                IMemberInfo mi_Sel_zpAUDAccountBook = TypeInfo.FindMember("CXZPAUDAccountBook");
                if (sel == EnumDualList.查询插入集合2) {
                    mi_Sel_zpAUDAccountBook = TypeInfo.FindMember("CXZPAUDAccountBook2");
                }
                else {
                    if (mi_Sel_zpAUDAccountBook == null) {
                        mi_Sel_zpAUDAccountBook = TypeInfo.FindMember("CXZPAUDAccountBook1");
                    }
                    if (mi_Sel_zpAUDAccountBook == null) {
                        mi_Sel_zpAUDAccountBook = TypeInfo.FindMember("CXZPAUDAccountBook2");
                    }
                }
                if (mi_Sel_zpAUDAccountBook != null) {
                    // The member value is cast to ZPAUDAccountBook here, so the member must hold
                    // that type or null.
                    Sel_zpAUDAccountBook = (ZPAUDAccountBook)(mi_Sel_zpAUDAccountBook.GetValue(Info));
                }
                else {
                    mi_Sel_zpAUDAccountBook = TypeInfo.FindMember("ZPAUDAccountBookOid");
                    if (mi_Sel_zpAUDAccountBook != null) {
                        string szpAUDAccountBookOid = (string)(mi_Sel_zpAUDAccountBook.GetValue(Info));
                        if (!string.IsNullOrEmpty(szpAUDAccountBookOid)) {
                            // Uses the generic typed GetObjectByKey; a malformed Oid string throws
                            // as in ZPSel_View.
                            Sel_zpAUDAccountBook = ((XPObjectSpace)(Sel_objectSpace)).Session.GetObjectByKey<ZPAUDAccountBook>(new Guid(szpAUDAccountBookOid));
                        }
                    }
                }
                if (Sel_zpAUDAccountBook == null) {
                    Sel_zpAUDAccountBook = ZPUtilsaudZT.Get_ZPAUDAccountBook();
                }
                if (Sel_zpAUDAccountBook == null) {
                    return null;
                }
                string strWhere = string.Empty;
                if (sel == EnumDualList.查询插入集合_文本类) {
                    strWhere = "WBBZ=True";
                }
                else if (sel == EnumDualList.查询插入集合_数量类) {
                    strWhere = "SLBZ=True";
                }
                else if (sel == EnumDualList.查询插入集合_辅助核算类) {
                    EnumAudCheckModel CheckModel = EnumAudCheckModel.AudCheckCode5;
                    IMemberInfo mi_CheckModel = TypeInfo.FindMember("CheckModel");
                    if (mi_CheckModel != null) {
                        CheckModel = (EnumAudCheckModel)(mi_CheckModel.GetValue(Info));
                        strWhere = "Check" + ((int)CheckModel).ToString() + "=true";
                    }
                }
                else if (sel == EnumDualList.查询插入集合1) {
                    strWhere = "CheckCount>0";
                }
                else if (sel == EnumDualList.查询插入集合2) {
                    strWhere = "CheckCount>1";
                }

                // Same criteria shape as ZPSel_View: account book Oid and year, plus the mode's
                // filter when there is one.
                crit = "ZPAUDAccountBook.Oid='" + Sel_zpAUDAccountBook.Oid.ToString() + "' && Year=" + year.ToString();
                if (!string.IsNullOrEmpty(strWhere)) {
                    crit += " && " + strWhere;
                }
                XPCollection<ZPAUDVoucherSubject> xpc = new XPCollection<ZPAUDVoucherSubject>(((XPObjectSpace)(Sel_objectSpace)).Session, CriteriaOperator.Parse(crit), new SortProperty("OldCode", SortingDirection.Ascending));
                foreach (ZPAUDVoucherSubject subject in xpc) {
                    // Each entry is OldCode, a space, then FullName, sorted by OldCode: OldCode
                    // 1122 with FullName Receivables gives "1122 Receivables".
                    arrayList.Add(subject.OldCode + " " + subject.FullName);
                }
            }// subject
            else if (sel == EnumDualList.审核人名单) {
                Sel_objectSpace = ZpmainRemoteClient.ZPApplication.CreateObjectSpace();

                ZPAUDAccountBook zpAUDAccountBook = ZPUtilsaudZT.Get_ZPAUDAccountBook();
                if (zpAUDAccountBook != null) {
                    // ZPPUBZNCZTPLMaster on the template group is a key value turned into text
                    // here. With no account book, the criteria 1=1 matches every item.
                    crit = " ZPPUBZNCZTPLMaster.Oid='" + ZPUtilsaudZT.Get_ZPPUBMBGroup(zpAUDAccountBook).ZPPUBZNCZTPLMaster.ToString() + "'";
                }
                else {
                    crit = "1=1";
                }
                XPCollection<ZPPUBZNCZTPLItem> xpc = new XPCollection<ZPPUBZNCZTPLItem>(((XPObjectSpace)(Sel_objectSpace)).Session, CriteriaOperator.Parse(crit));
                // Sorting comes from ZPUtilsXPO.CodeSorting; each entry is Code, a space, then
                // Name.
                xpc.Sorting = ZPUtilsXPO.CodeSorting();
                foreach (ZPPUBZNCZTPLItem Item in xpc) {
                    arrayList.Add(Item.Code + " " + Item.Name);
                }
            }// zncztpl
            else if (sel == EnumDualList.审计方式2 || sel == EnumDualList.审计方式4 || sel == EnumDualList.审计方式5) {
                Sel_objectSpace = ZpmainRemoteClient.ZPApplication.CreateObjectSpace();

                ZPAUDAccountBook zpAUDAccountBook = ZPUtilsaudZT.Get_ZPAUDAccountBook();
                if (zpAUDAccountBook != null) {
                    // Starts with the account book filter, or 1=1 when there is none, so the
                    // CheckModel clause below can always be appended with &&. For example, 审计方式4
                    // without an account book gives 1=1 && CheckModel=4.
                    crit = " ZPAUDAccountBook.Oid='" + zpAUDAccountBook.Oid.ToString() + "'";
                }
                else {
                    crit = "1=1";
                }
                // Only one of these three tests can match, because sel holds a single value.
                if (sel == EnumDualList.审计方式2) {
                    crit += " && CheckModel=2";
                }
                if (sel == EnumDualList.审计方式4) {
                    crit += " && CheckModel=4";
                }
                if (sel == EnumDualList.审计方式5) {
                    crit += " && CheckModel=5";
                }
                XPCollection<ZPAUDCheckCode> xpc = new XPCollection<ZPAUDCheckCode>(((XPObjectSpace)(Sel_objectSpace)).Session, CriteriaOperator.Parse(crit));
                xpc.Sorting = ZPUtilsXPO.CodeSorting();
                foreach (ZPAUDCheckCode Item in xpc) {
                    arrayList.Add(Item.Code + " " + Item.Name);
                }
            }// 方式2
            // Any sel and funID that match no branch return the empty list.
            return arrayList;
        }

        /// <summary>
        /// Accept handler of the dialog that ZPRun_NAV opens for the two JSPT functions; it acts on
        /// the selection object shown in that dialog.
        /// </summary>
        private void ZPPUB_JSPTJH_Sel_AcceptAction_DC_Execute(object sender, DevExpress.ExpressApp.Actions.SimpleActionExecuteEventArgs e) {
            ZPPUB_JSPTJH_Sel zpPUB_JSPTJH_Sel = (ZPPUB_JSPTJH_Sel)e.CurrentObject;
            // Stops when ZPTestObjNull returns true for the current object.
            if (ZPUtilsCore.ZPTestObjNull(zpPUB_JSPTJH_Sel)) { return; }

            // The import operation goes to ZPPUBDBCWCX_DR_XML with the fixed flags true and false;
            // every other JSPTCZ value exports the workpapers.
            if (zpPUB_JSPTJH_Sel.JSPTCZ == EnumJSPTCZ.导入WEBSERVICE服务器数据) {
                ZPUtils_JSPT_XMDR.ZPPUBDBCWCX_DR_XML(zpPUB_JSPTJH_Sel, true, false);
            }
            else {
                ZPUtils_JSPT_DGDC.ExportWorkpapersToPlatform(zpPUB_JSPTJH_Sel);
            }
        }

        /// <summary>
        /// Dispatches a navigation request. It checks funID prefixes and exact funIDs first, then
        /// ModelView_Test_Acc_New, then detailViewID, and last the ZPPUBFunAll record's XAFFunType
        /// and XAFOtherViewFun. True is returned both after work is done and after a failed check
        /// has stopped it. False comes from unmatched cases and from the fall-through paths noted
        /// below.
        /// </summary>
        public override bool ZPRun_NAV(object curZPPUBFunAll, string funID, string detailViewID, object para1, object para2, object para3, object para4, object para5) {
            IObjectSpace Sel_objectSpace;
            string crit;
            // para1 is cast on every call before any funID test, so every caller must pass a boxed
            // AppEnumViewSSMK; a null para1 makes the unboxing throw.
            AppEnumViewSSMK appEnumViewSSMK = (AppEnumViewSSMK)para1;
            // Example: if ZPGetZPPUBFunAllSelFun returns P for DG_To_CW_MB, a funID of P_AB01
            // yields the code AB01.
            if (funID.StartsWith(ZPUtilsEnum.ZPGetZPPUBFunAllSelFun(EnumXAFViewSelFun.DG_To_CW_MB) + "_")) {
                // What follows the prefix from ZPGetZPPUBFunAllSelFun and "_" is the template code.
                string selStr = funID.Substring((ZPUtilsEnum.ZPGetZPPUBFunAllSelFun(EnumXAFViewSelFun.DG_To_CW_MB) + "_").Length);
                // Passes that code, with the global end year and month, to the PUB function
                // MakeGZDGCode, targeting the NAV window.
                ZPUtilsFun.ZP_GetObjectM(EnumDll.PUB, "MakeGZDGCode", selStr, EnumAudDGJZRQ.不操作, GVar.SVar.ZPAUDAccountEndYear, GVar.SVar.ZPAUDAccountEndMonth, EnumXAFWin.NAV, true, false, false);
                return true;
            }
            // Both JSPT functions share one dialog; the funID picks the export operation (the
            // default) or the import one.
            if (funID == ZPUtilsEnum.ZPGetZPPUBFunAllSelFun(EnumXAFViewSelFun.JSPT_DGDC_Pro) || funID == ZPUtilsEnum.ZPGetZPPUBFunAllSelFun(EnumXAFViewSelFun.JSPT_XMDR_Pro)) {
                EnumJSPTCZ sel = EnumJSPTCZ.导出底稿集合数据;
                if (funID == ZPUtilsEnum.ZPGetZPPUBFunAllSelFun(EnumXAFViewSelFun.JSPT_XMDR_Pro)) {
                    sel = EnumJSPTCZ.导入WEBSERVICE服务器数据;
                }
                Sel_objectSpace = this.Application.CreateObjectSpace();
                // The key is the machine/user tag followed by the operation name; a new object
                // gets the same key, so the next run finds its settings.
                crit = "UserOid=?";
                ZPPUB_JSPTJH_Sel zpPUB_JSPTJH_Sel = Sel_objectSpace.FindObject<ZPPUB_JSPTJH_Sel>(CriteriaOperator.Parse(crit, GVar.SVar.UserMACBS + sel.ToString()));
                if (zpPUB_JSPTJH_Sel == null) {
                    zpPUB_JSPTJH_Sel = Sel_objectSpace.CreateObject<ZPPUB_JSPTJH_Sel>();
                    zpPUB_JSPTJH_Sel.UserOid = GVar.SVar.UserMACBS + sel.ToString();
                }
                if (sel == EnumJSPTCZ.导入WEBSERVICE服务器数据) {
                    // Import needs an account book. When the check fails the dialog is not shown,
                    // but true is still returned.
                    if (ZPUtilsaudZT.ZPAUDAccountBookTest() == false) {
                        return true;
                    }
                    ZPPUBDBCWCX zpPUBDBCWCX = ZPUtils_JSPT_XMDR.Get_JSPT_XM();
                    if (zpPUBDBCWCX != null) {
                        // The project record is fetched again by Oid into this object space, so
                        // the selection object refers to an object from its own object space
                        // rather than the one Get_JSPT_XM returned.
                        zpPUB_JSPTJH_Sel.SelDBDefine = Sel_objectSpace.GetObjectByKey<ZPPUBDBCWCX>(zpPUBDBCWCX.Oid);
                    }
                }
                // The operation is set every time, so a stored record found by its key gets the
                // current operation.
                zpPUB_JSPTJH_Sel.JSPTCZ = sel;
                DevExpress.ExpressApp.ShowViewParameters showViewParameters = new DevExpress.ExpressApp.ShowViewParameters();
                showViewParameters.CreatedView = Application.CreateDetailView(Sel_objectSpace, "ZPPUB_JSPTJH_Sel_DetailView", true, zpPUB_JSPTJH_Sel);
                showViewParameters.TargetWindow = DevExpress.ExpressApp.TargetWindow.Current;
                // The dialog's accept action runs ZPPUB_JSPTJH_Sel_AcceptAction_DC_Execute, which
                // does the import or export; this method only shows the view.
                DialogController dc = new DialogController();
                ZPUtilsCore.SetDialogController(dc);
                dc.AcceptAction.Execute += new SimpleActionExecuteEventHandler(ZPPUB_JSPTJH_Sel_AcceptAction_DC_Execute);
                showViewParameters.Controllers.Add(dc);
                ((DetailView)showViewParameters.CreatedView).ViewEditMode = ViewEditMode.Edit;
                // ShowViewSource has no frame or action; the view opens in the current target
                // window in edit mode.
                Application.ShowViewStrategy.ShowView(showViewParameters, new ShowViewSource(null, null));
                return true;
            }
            // Opens a search over workpaper template items that are marked AutoMake or belong to
            // the account book's workpaper template master.
            if (funID == "aud_ZJXQSJCX_AKM") {
                // Uses ZPUtilsSelZT's account book check with the view ID; a failed check returns
                // true without opening anything.
                if (!ZPUtilsSelZT.ZPAUDAccountBookTest(detailViewID)) { return true; }
                Sel_objectSpace = this.Application.CreateObjectSpace();
                ZPAUDAccountBook zpAUDAccountBook = ZPUtilsaudZT.Get_ZPAUDAccountBook();
                ZPPUBCategoryGL_SearchClass zpPUBCategoryGL_SearchClass = Sel_objectSpace.CreateObject<ZPPUBCategoryGL_SearchClass>();
                zpPUBCategoryGL_SearchClass.Criteria = "AutoMake=True || ZPPUBGZDGTPLMaster.Oid='" + ZPUtilsaudZT.Get_ZPPUBMBGroup(zpAUDAccountBook).ZPPUBGZDGTPLMaster.Oid.ToString() + "'";
                zpPUBCategoryGL_SearchClass.ObjectTypeName = typeof(ZPPUBGZDGTPLItem).FullName;
                // The search runs before the view is built, so its results are in place when the
                // dialog opens; the accept handler reads them from SearchClassResultDST.
                zpPUBCategoryGL_SearchClass.DoSearch();

                DevExpress.ExpressApp.ShowViewParameters showViewParameters = new DevExpress.ExpressApp.ShowViewParameters();
                showViewParameters.CreatedView = Application.CreateDetailView(Sel_objectSpace, zpPUBCategoryGL_SearchClass);
                showViewParameters.TargetWindow = DevExpress.ExpressApp.TargetWindow.Current;
                ((DetailView)showViewParameters.CreatedView).ViewEditMode = ViewEditMode.Edit;
                DialogController dc = new DialogController();
                ZPUtilsCore.SetDialogController(dc);
                dc.AcceptAction.Execute += new SimpleActionExecuteEventHandler(SelZPPUBCategoryGL_ZPPUBGZDGTPLItem_AcceptAction_Execute);
                showViewParameters.Controllers.Add(dc);
                Application.ShowViewStrategy.ShowView(showViewParameters, new ShowViewSource(null, null));
                return true;
            }
            // Opens a popup list of workpaper template item groups for the account book's template
            // master. Accepting it hands the chosen groups to
            // SelZPPUBGZDGTPLItemGroup_AcceptAction_Execute.
            if (funID == "aud_ZJXQSJCX_ADG") {
                if (!ZPUtilsSelZT.ZPAUDAccountBookTest(detailViewID)) { return true; }
                Sel_objectSpace = this.Application.CreateObjectSpace();
                ZPAUDAccountBook zpAUDAccountBook = ZPUtilsaudZT.Get_ZPAUDAccountBook();
                CollectionSourceBase cs_zpPUBGZDGTPLItemGroup = new DevExpress.ExpressApp.CollectionSource(Sel_objectSpace, typeof(ZPPUBGZDGTPLItemGroup));
                // The view name comes from ZPUtilsCore.Get_View_Name for the type's
                // LookupListView.
                ListView lv = Application.CreateListView(ZPUtilsCore.Get_View_Name(typeof(ZPPUBGZDGTPLItemGroup), EnumDefaultView.LookupListView), cs_zpPUBGZDGTPLItemGroup, true);
                crit = "ZPPUBGZDGTPLMaster.Oid='" + ZPUtilsaudZT.Get_ZPPUBMBGroup(zpAUDAccountBook).ZPPUBGZDGTPLMaster.Oid.ToString() + "'";
                ZPUtilsXaf.ListView_Set_NoCriteria(lv, crit);

                DevExpress.ExpressApp.ShowViewParameters showViewParameters = new DevExpress.ExpressApp.ShowViewParameters();
                showViewParameters.CreatedView = lv;
                showViewParameters.Context = TemplateContext.PopupWindow;
                showViewParameters.TargetWindow = DevExpress.ExpressApp.TargetWindow.Current;
                DialogController dc = new DialogController();
                ZPUtilsCore.SetDialogController(dc);
                dc.AcceptAction.Execute += new SimpleActionExecuteEventHandler(SelZPPUBGZDGTPLItemGroup_AcceptAction_Execute);
                showViewParameters.Controllers.Add(dc);
                Application.ShowViewStrategy.ShowView(showViewParameters, new ShowViewSource(null, null));
                return true;
            }
            // Starts the program at the path from ZPUtilsFile.Test_Svrtools, except on the 广和版
            // edition. A missing file or a failed start is ignored, and true is returned either
            // way.
            if (funID == "aud_SJZJCJ") {
                if (ZpmainRemoteClient.XAFVer != EnumXAF.广和版) {
                    string fileAppPath = ZPUtilsFile.Test_Svrtools();
                    if (File.Exists(fileAppPath)) {
                        try {
                            System.Diagnostics.Process.Start(fileAppPath);
                            return true;
                        }
                        catch { }
                    }
                }
                return true;
            }
            else if (funID == "DG_Doc_DR") {
                if (!ZPUtilsSelZT.ZPAUDAccountBookTest(detailViewID)) { return true; }
                // SelStr "0" and lvID are passed to Doc_DR_Pro together with the workpapers
                // matching the current account criteria.
                string SelStr = "0";
                Sel_objectSpace = this.Application.CreateObjectSpace();
                string lvID = "ZPPUBAUDGZDG_ListView";
                ITypeInfo typeInfoAT = XafTypesInfo.Instance.FindTypeInfo(typeof(ZPPUBAUDGZDG));
                // The criteria text comes from ZPUtilsAudALL.Get_Current_CWCX_Account_TJ.
                crit = ZPUtilsAudALL.Get_Current_CWCX_Account_TJ();
                XPCollection<ZPPUBAUDGZDG> xpcSel = new XPCollection<ZPPUBAUDGZDG>(((XPObjectSpace)(Sel_objectSpace)).Session, CriteriaOperator.Parse(crit));
                ZPUtilsDGFile.Doc_DR_Pro(SelStr, null, Sel_objectSpace, xpcSel, typeInfoAT, lvID);
                return true;
            }
            else if (funID == "DG_Doc_DC") {
                if (!ZPUtilsSelZT.ZPAUDAccountBookTest(detailViewID)) { return true; }
                // Stops, returning true, whenever ZPPUBXMZYgzdg_CalOK returns true.
                if (ZPUtilsAudCX.ZPPUBXMZYgzdg_CalOK()) {
                    return true;
                }
                Sel_objectSpace = this.Application.CreateObjectSpace();
                // Backup path built from the global project and book names. Doc_DC_Pro returns the
                // file name it used, which replaces this value before it is passed on.
                string dcFileName = ZPUtilsFile.GetBakPath(GVar.SVar.CWXMName, GVar.SVar.CWbookName);
                crit = ZPUtilsAudALL.Get_Current_CWCX_Account_TJ();
                XPCollection<ZPPUBAUDGZDG> xpcSelAll = new XPCollection<ZPPUBAUDGZDG>(((XPObjectSpace)(Sel_objectSpace)).Session, CriteriaOperator.Parse(crit));
                ITypeInfo typeInfoAT = XafTypesInfo.Instance.FindTypeInfo(typeof(ZPPUBAUDGZDG));
                dcFileName = ZPUtilsDGFile.Doc_DC_Pro(xpcSelAll, typeInfoAT, dcFileName, false);
                // The DB function XMDG_Doc_DC receives para1 and the exported file name.
                ZPUtilsFun.RunNBFun(EnumDll.DB, "XMDG_Doc_DC", para1, dcFileName);
                return true;
            }
            else if (funID == "XM_DG_Doc_DC") {
                // This export needs a current project, checked by ZPPUBDBCWCXTest, rather than an
                // account book.
                if (!ZPUtilsaudZT.ZPPUBDBCWCXTest()) {
                    return true;
                }
                if (ZPUtilsAudCX.ZPPUBXMZYgzdg_CalOK()) {
                    return true;
                }
                string dcFileName = string.Empty;
                Sel_objectSpace = this.Application.CreateObjectSpace();
                ZPPUBDBCWCX zpPUBDBCWCX = Sel_objectSpace.GetObjectByKey<ZPPUBDBCWCX>(GVar.SVar.CurrentZPPUBDBCWCXOid);
                // One export per account book in the project. Each is filtered by the project Oid
                // and that book's Oid and written to a path built from the project and book names.
                foreach (ZPPUBCWCXBook zpPUBCWCXBook in zpPUBDBCWCX.ZPPUBCWCXBooks) {
                    dcFileName = ZPUtilsFile.GetBakPath(GVar.SVar.CWXMName, zpPUBCWCXBook.ZPAUDAccountBookName);
                    crit = "ZPPUBDBCWCX='" + GVar.SVar.CurrentZPPUBDBCWCXOid.ToString() + "' && ZPAUDAccountBookOid='" + zpPUBCWCXBook.ZPAUDAccountBookOid.ToString() + "' ";
                    XPCollection<ZPPUBAUDGZDG> xpcSelAll = new XPCollection<ZPPUBAUDGZDG>(((XPObjectSpace)(Sel_objectSpace)).Session, CriteriaOperator.Parse(crit));
                    ITypeInfo typeInfoAT = XafTypesInfo.Instance.FindTypeInfo(typeof(ZPPUBAUDGZDG));
                    dcFileName = ZPUtilsDGFile.Doc_DC_Pro(xpcSelAll, typeInfoAT, dcFileName, false);
                }
                // After the loop, the name passed on is the path built from the project name with
                // an empty book name, not any single book's file.
                dcFileName = ZPUtilsFile.GetBakPath(GVar.SVar.CWXMName, string.Empty);
                ZPUtilsFun.RunNBFun(EnumDll.DB, "XMDG_Doc_DC", para1, dcFileName);
                return true;
            }
            else if (funID == "aud_XMDR") {
                string dirPath = string.Empty;
                // dirPath starts empty and is passed by reference to BJ_DR_pro, which imports in
                // the 审计会计项目 mode.
                ZPSQliteDR.BJ_DR_pro(ref dirPath, true, false, EnumXAFDRMode.审计会计项目);
                return true;
            }
            // When no funID matched, ModelView_Test_Acc_New gets the view ID and para1's value; a
            // true result ends the request as handled.
            if (ZPUtilsaudZT.ModelView_Test_Acc_New(detailViewID, appEnumViewSSMK)) {
                return true;
            }
            else {
                // The ZHPJ detail view is handled by the AUD function ZHPJ_Pro, given the view ID.
                if (detailViewID == ZPUtilsEnum.ZPGetViewID(EnumView.AudZHPJ_DetailView)) {
                    ZPUtilsFun.ZP_GetObject(EnumDll.AUD, "ZHPJ_Pro", null, false, detailViewID);
                    return true;
                }
                // The GZDG and HYBB list views need a current account book Oid. When one is set
                // they fall through to return false.
                if (detailViewID == ZPUtilsEnum.ZPGetViewID(EnumView.AUDGZDG_ListView) || detailViewID == ZPUtilsEnum.ZPGetViewID(EnumView.AUDHYBB_ListView)) {
                    if (GVar.SVar.CurrentZPAUDAccountBookOid == System.Guid.Empty) {
                        ZPUtilsCore.ZPShowErrMessage("你必须先选择“财务查询项目及账套”");
                        return true;
                    }
                }
                else {
                    // Everything below reads the ZPPUBFunAll record, so a null one returns false.
                    if (curZPPUBFunAll == null) {
                        return false;
                    }
                    // The globals give the default period. A start month below 1 becomes 1, and an
                    // end month outside 1 to 12 becomes 12, so 0 and 13 both give 12.
                    // GetXAFCWCXNian may then change all four by reference according to
                    // XAFFunNianType.
                    ushort syear = GVar.SVar.ZPAUDAccountBeginYear;
                    ushort sMonth = GVar.SVar.ZPAUDAccountBeginMonth;
                    ushort eyear = GVar.SVar.ZPAUDAccountEndYear;
                    ushort eMonth = GVar.SVar.ZPAUDAccountEndMonth;

                    if (sMonth < 1) { sMonth = 1; }
                    if (eMonth < 1 || eMonth > 12) { eMonth = 12; }
                    ZPPUBFunAll zpPUBFunAll = (ZPPUBFunAll)curZPPUBFunAll;
                    ZPUtilsShare.GetXAFCWCXNian(EnumXAFNianMode.ZPApp3, zpPUBFunAll.XAFFunNianType, ref syear, ref sMonth, ref eyear, ref eMonth);

                    // Of that period, only eyear and eMonth are used, by the HYBB and CWZNCZ
                    // branches; the two workpaper branches pass the global end year and month
                    // instead.
                    if (zpPUBFunAll.XAFFunType == EnumXAFFunType.aud_CalGZDG) {
                        if (ZPUtilsSelZT.ZPAUDAccountBookTest(zpPUBFunAll.ViewID) == false) { return true; }
                        // The template item is passed as text to MakeGZDGOid, targeting the MDI
                        // window. This branch and the next two end at the final return false.
                        ZPUtilsFun.ZP_GetObjectM(EnumDll.PUB, "MakeGZDGOid", zpPUBFunAll.ZPPUBGZDGTPLItem.ToString(), EnumAudDGJZRQ.不操作, GVar.SVar.ZPAUDAccountEndYear, GVar.SVar.ZPAUDAccountEndMonth, EnumXAFWin.MDI, false, false);
                    }
                    else if (zpPUBFunAll.XAFFunType == EnumXAFFunType.aud_CalGZDG_MPP) {
                        if (ZPUtilsSelZT.ZPAUDAccountBookTest(zpPUBFunAll.ViewID) == false) { return true; }
                        // An empty MBCode shows an error and stops before MakeGZDGCode is called.
                        if (string.IsNullOrEmpty(zpPUBFunAll.MBCode)) {
                            ZPUtilsCore.ShowErrMsg("未设置底稿模版代码");
                            return true;
                        }
                        ZPUtilsFun.ZP_GetObjectM(EnumDll.PUB, "MakeGZDGCode", zpPUBFunAll.MBCode, EnumAudDGJZRQ.不操作, GVar.SVar.ZPAUDAccountEndYear, GVar.SVar.ZPAUDAccountEndMonth, EnumXAFWin.MDI, true, false, false);
                    }
                    else if (zpPUBFunAll.XAFFunType == EnumXAFFunType.AUD_AudHYBB) {
                        if (ZPUtilsSelZT.ZPAUDAccountBookTest(zpPUBFunAll.ViewID) == false) { return true; }
                        // Passes the template item with the adjusted end year and month to
                        // HYBB_Make.
                        ZPUtilsFun.ZP_GetObject(EnumDll.AudHYBB, "HYBB_Make", zpPUBFunAll.ZPPUBGZDGTPLItem, eyear, eMonth);
                    }
                    else if (zpPUBFunAll.XAFFunType == EnumXAFFunType.MakeZNCZFunctionView) {
                        if (ZPUtilsSelZT.ZPAUDAccountBookTest(zpPUBFunAll.ViewID) == false) { return true; }
                        ZPUtilsaudZT.Get_ZPAUDAccountBook();
                        // Passes the whole ZPPUBFunAll record and the adjusted end year to the
                        // AUDZT function CWZNCZ.
                        ZPUtilsFun.ZP_GetObject(EnumDll.AUDZT, "CWZNCZ", zpPUBFunAll, eyear);
                        return true;
                    }
                    else if (zpPUBFunAll.XAFFunType == EnumXAFFunType.XAFOtherFun) {
                        if (zpPUBFunAll.XAFOtherViewFun == EnumXAFOtherViewFun.一键准备审计轨迹) {
                            if (ZPUtilsSelZT.ZPAUDAccountBookTest(zpPUBFunAll.ViewID) == false) { return true; }
                            // The flag passed is true only when the user parameter YJZBBZ is 否.
                            ZPUtilsFunOpen.Open_YJZB_Pro(ZPUtilsCore.Get_ZPPUBParaUser().YJZBBZ == EnumXAFYesNo.否);
                            ZPUtilsCore.ShowSuccMsg("一键准备操作完成！");
                            return true;
                        }
                        else if (zpPUBFunAll.XAFOtherViewFun == EnumXAFOtherViewFun.账龄分析) {
                            if (ZPUtilsSelZT.ZPAUDAccountBookTest(zpPUBFunAll.ViewID) == false) { return true; }
                            ZPUtilsFunOpen.Open_ZLFX_All_Pro(true);
                            return true;
                        }
                        else if (zpPUBFunAll.XAFOtherViewFun == EnumXAFOtherViewFun.生成会议报表) {
                            if (ZPUtilsSelZT.ZPAUDAccountBookTest(zpPUBFunAll.ViewID) == false) { return true; }
                            ZPUtilsFunOpen.OpenSC_HYBBSC_Pro(null, true, string.Empty);
                            return true;
                        }
                        else if (zpPUBFunAll.XAFOtherViewFun == EnumXAFOtherViewFun.一键执行审计) {
                            if (ZPUtilsSelZT.ZPAUDAccountBookTest(zpPUBFunAll.ViewID) == false) { return true; }
                            ZPUtilsFunOpen.Open_YJZX_Pro(true); ZPUtilsCore.ShowSuccMsg("一键执行操作完成！");
                            return true;
                        }
                        else if (zpPUBFunAll.XAFOtherViewFun == EnumXAFOtherViewFun.一键准备执行审计) {
                            if (ZPUtilsSelZT.ZPAUDAccountBookTest(zpPUBFunAll.ViewID) == false) { return true; }
                            // Runs the preparation step with false and then the execution step, in
                            // that order, before the single success message.
                            ZPUtilsFunOpen.Open_YJZB_Pro(false);
                            ZPUtilsFunOpen.Open_YJZX_Pro(true);
                            ZPUtilsCore.ShowSuccMsg("一键准备执行操作完成！");
                            return true;
                        }
                        else if (zpPUBFunAll.XAFOtherViewFun == EnumXAFOtherViewFun.底稿打印_抬头显示) {
                            if (ZPUtilsSelZT.ZPAUDAccountBookTest(zpPUBFunAll.ViewID) == false) { return true; }
                            ZPUtilsFunOpen.ZPPUBDBCWCX_DV_Pro();
                            return true;
                        }
                        else if (zpPUBFunAll.XAFOtherViewFun == EnumXAFOtherViewFun.底稿打印_底稿固定步骤ID) {
                            if (ZPUtilsSelZT.ZPAUDAccountBookTest(zpPUBFunAll.ViewID) == false) { return true; }
                            // Runs a function record by its fixed key; several options below share
                            // one key and so run the same function.
                            ZPUtilsFun.RunFunAll("30c597a5-c6bd-4e1a-916f-44d43a35e2e6");
                            return true;
                        }
                        else if (zpPUBFunAll.XAFOtherViewFun == EnumXAFOtherViewFun.利用专家组审计中心工作) {
                            if (ZPUtilsSelZT.ZPAUDAccountBookTest(zpPUBFunAll.ViewID) == false) { return true; }
                            ZPUtilsFun.RunFunAll("59efdd62-d2b3-47e4-9976-70caacb70db6");
                            return true;
                        }
                        else if (zpPUBFunAll.XAFOtherViewFun == EnumXAFOtherViewFun.利用内部审计工作) {
                            if (ZPUtilsSelZT.ZPAUDAccountBookTest(zpPUBFunAll.ViewID) == false) { return true; }
                            ZPUtilsFun.RunFunAll("59efdd62-d2b3-47e4-9976-70caacb70db6");
                            return true;
                        }
                        else if (zpPUBFunAll.XAFOtherViewFun == EnumXAFOtherViewFun.利用服务机构工作) {
                            if (ZPUtilsSelZT.ZPAUDAccountBookTest(zpPUBFunAll.ViewID) == false) { return true; }
                            ZPUtilsFun.RunFunAll("59efdd62-d2b3-47e4-9976-70caacb70db6");
                            return true;
                        }
                        else if (zpPUBFunAll.XAFOtherViewFun == EnumXAFOtherViewFun.分析被审计单位信息) {
                            if (ZPUtilsSelZT.ZPAUDAccountBookTest(zpPUBFunAll.ViewID) == false) { return true; }
                            ZPUtilsFun.RunFunAll("59efdd62-d2b3-47e4-9976-70caacb70db6");
                            return true;
                        }
                        else if (zpPUBFunAll.XAFOtherViewFun == EnumXAFOtherViewFun.销售购货对账) {
                            if (ZPUtilsSelZT.ZPAUDAccountBookTest(zpPUBFunAll.ViewID) == false) { return true; }
                            ZPUtilsFunOpen.Open_XSGDZ_Pro(EnumXAFShowForm.MDI);
                            return true;
                        }
                        else if (zpPUBFunAll.XAFOtherViewFun == EnumXAFOtherViewFun.汇总评价) {
                            if (ZPUtilsSelZT.ZPAUDAccountBookTest(zpPUBFunAll.ViewID) == false) { return true; }
                            ZPUtilsFun.ZP_GetObject(EnumDll.AUD, "ZHPJ_Pro", null, false, ZPUtilsEnum.ZPGetViewID(EnumView.AudZHPJ_DetailView));
                            return true;
                        }
                        else if (zpPUBFunAll.XAFOtherViewFun == EnumXAFOtherViewFun.底稿数据收集) {
                            if (ZPUtilsaudZT.ZPPUBDBCWCXTest() == false) { return true; }
                            ZPUtilsFun.RunFunAll("9f88698e-06e1-47bb-987d-3b3c979877ee");
                            return true;
                        }
                        else if (zpPUBFunAll.XAFOtherViewFun == EnumXAFOtherViewFun.审计轨迹查看) {
                            if (ZPUtilsaudZT.ZPPUBDBCWCXTest() == false) { return true; }
                            ZPUtilsFun.RunFunAll("9f88698e-06e1-47bb-987d-3b3c979877ee");
                            return true;
                        }
                        else if (zpPUBFunAll.XAFOtherViewFun == EnumXAFOtherViewFun.审计轨迹上收数据) {
                            if (ZPUtilsSelZT.ZPAUDAccountBookTest(zpPUBFunAll.ViewID) == false) { return true; }
                            ZPUtilsaudZT.DQXMZT_GZJL_DC();
                            return true;
                        }
                        else if (zpPUBFunAll.XAFOtherViewFun == EnumXAFOtherViewFun.审计轨迹下收数据) {
                            if (ZPUtilsaudZT.ZPPUBDBCWCXTest() == false) { return true; }
                            ZPUtilsFunOpen.DQXMZT_GZJL_DR();
                            return true;
                        }
                        else if (zpPUBFunAll.XAFOtherViewFun == EnumXAFOtherViewFun.审计轨迹打包) {
                            if (ZPUtilsSelZT.ZPAUDAccountBookTest(zpPUBFunAll.ViewID) == false) { return true; }
                            // The project record from ZPUtilsaudZT.Get_ZPPUBDBCWCX is passed with
                            // true to DQXM_ZT_DC.
                            ZPPUBDBCWCX zpPUBDBCWCX = ZPUtilsaudZT.Get_ZPPUBDBCWCX();
                            ZPUtilsFunOpen.DQXM_ZT_DC(true, zpPUBDBCWCX);
                            return true;
                        }
                        else if (zpPUBFunAll.XAFOtherViewFun == EnumXAFOtherViewFun.智能查账) {
                            if (ZPUtilsSelZT.ZPAUDAccountBookTest(zpPUBFunAll.ViewID) == false) { return true; }
                            Sel_objectSpace = ZpmainRemoteClient.ZPApplication.CreateObjectSpace();
                            ZPAUDAccountBook zpAUDAccountBook = ZPUtilsaudZT.Get_ZPAUDAccountBook();
                            // ZPPUBZNCZTPLMaster on the template group holds a Guid key. An empty
                            // one shows an error instead of opening anything.
                            if (ZPUtilsaudZT.Get_ZPPUBMBGroup(zpAUDAccountBook).ZPPUBZNCZTPLMaster == System.Guid.Empty) {
                                ZPUtilsCore.ZPShowErrMessage("请先执行【工作模版组合】，选择“对应智能查账方案模版”");
                                return true;
                            }
                            // The master is loaded by that key in a new object space and shown in
                            // the NAV window.
                            ZPPUBZNCZTPLMaster zpPUBZNCZTPLMaster = ((XPObjectSpace)(Sel_objectSpace)).Session.GetObjectByKey<ZPPUBZNCZTPLMaster>(ZPUtilsaudZT.Get_ZPPUBMBGroup(zpAUDAccountBook).ZPPUBZNCZTPLMaster);
                            ZPUtilsXaf.ShowObject(Sel_objectSpace, zpPUBZNCZTPLMaster, EnumXAFWin.NAV);
                            return true;
                        }
                    }

                }
                // Reached by unmatched function types or options, and by the branches above that
                // do not return early.
                return false;
            }
        }

        /// <summary>
        /// Accept handler for the search dialog. It collects the SRCOid of every result row and
        /// passes them, with the current user's ID, to SJCXDG_SJCX_MBRead, then shows a message and
        /// refreshes the root view. With no result rows, nothing is done and no message is shown.
        /// </summary>
        void SelZPPUBCategoryGL_ZPPUBGZDGTPLItem_AcceptAction_Execute(object sender, SimpleActionExecuteEventArgs e) {
            ZPPUBCategoryGL_SearchClass zpPUBCategoryGL_SearchClass = (ZPPUBCategoryGL_SearchClass)e.CurrentObject;
            if (ZPUtilsCore.ZPTestObjNull(zpPUBCategoryGL_SearchClass)) { return; }

            System.Collections.ArrayList arrayListOid = new System.Collections.ArrayList();
            foreach (ZPPUBCategoryGLDST dst in zpPUBCategoryGL_SearchClass.SearchClassResultDST) {
                arrayListOid.Add(dst.SRCOid);
            }
            if (arrayListOid.Count == 0) { return; }
            ZPUtilsAudALL.SJCXDG_SJCX_MBRead(arrayListOid, SecuritySystem.CurrentUserId);
            ZPUtilsCore.ShowSuccMsg("按具体科目直接选取模版操作完成，注意：同一张底稿只能分工给某一个人");
            ZPUtilsQT.CurRootViewRefresh();
        }
        /// <summary>
        /// Accept handler for the group list. Each selected group contributes the Oid of every
        /// member's included template item, skipping members that have none. An item in two
        /// selected groups is added twice, because the list is not de-duplicated. If no Oids are
        /// found, an error is shown and nothing is read.
        /// </summary>
        void SelZPPUBGZDGTPLItemGroup_AcceptAction_Execute(object sender, SimpleActionExecuteEventArgs e) {
            System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
            foreach (object item in ZPUtilsCore.eSelectedObj(e.SelectedObjects)) {
                ZPPUBGZDGTPLItemGroup zpPUBGZDGTPLItemGroup = (ZPPUBGZDGTPLItemGroup)item;
                foreach (var sItem in zpPUBGZDGTPLItemGroup.ZPPUBGZDGTPLItemGroupItems) {
                    if (sItem.IncludeZPPUBGZDGTPLItem != null) {
                        arrayList.Add(sItem.IncludeZPPUBGZDGTPLItem.Oid);
                    }
                }
            }
            if (arrayList.Count == 0) {
                ZPUtilsCore.ZPShowErrMessage("当前选择的底稿分组还未设置包含底稿，请在“底稿模版修改窗口设置”");
                return;
            }
            ZPUtilsAudALL.SJCXDG_SJCX_MBRead(arrayList, SecuritySystem.CurrentUserId);
            ZPUtilsCore.ShowSuccMsg("直接选择底稿模版及程序操作完成,【注意：同一张底稿只能分工给某一个人】");
            ZPUtilsQT.CurRootViewRefresh();
        }

        /// <summary>
        /// Designer components are released only on explicit disposal, then the base class
        /// disposes.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            RequiredModuleTypes.Add(typeof(pellavelCoreModule));
            RequiredModuleTypes.Add(typeof(pellavel.Module.zperpshareModule));
            RequiredModuleTypes.Add(typeof(pellavel.Module.pub.zperpaudMBModule));
        }
        #endregion

    }
}
