/*
 * Declares the persistent XPO classes the application works on: users, projects and their books,
 * and account books with their template masters and items. It also covers voucher subjects, check
 * codes, workpapers with their results, evidence and work records, option records, navigation
 * function records and a type-and-criteria search. All derive from ZPLiteBase, so each object has
 * a Guid Oid from the moment it is made. Some links are object references, while others keep a key
 * as a Guid or as text, so queries on those fields compare keys rather than objects.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.BaseImpl;

namespace pellavel.Module.pub
{
    /// <summary>
    /// Base of every business class: an XPO object keyed by a Guid that is set on creation.
    /// </summary>
    public class ZPLiteBase : XPLiteObject
    {
        /// <summary>
        /// Guid.NewGuid gives each new object its key at construction, so its Oid can be stored
        /// elsewhere, as in GVar or a text field, before it is committed.
        /// </summary>
        public ZPLiteBase(Session session) : base(session) { Oid = Guid.NewGuid(); }
        public Guid Oid { get; set; }
    }

    public class ZPPUBMyUser : ZPLiteBase
    {
        public ZPPUBMyUser(Session session) : base(session) { }
        public string UserName { get; set; }
        public EnumXAFSHQX XAFSHQX { get; set; }
        /// <summary>
        /// Returning UserName makes a user print as its name when concatenated, as the example does
        /// with AuditUser, and through ZPObjToString.
        /// </summary>
        public override string ToString() { return UserName; }
    }

    public class ZPPUBCompany : ZPLiteBase
    {
        public ZPPUBCompany(Session session) : base(session) { }
        public string Code { get; set; }
    }

    /// <summary>A financial-query project; DYPortOid is its project id on the audit platform.</summary>
    public class ZPPUBDBCWCX : ZPLiteBase
    {
        public ZPPUBDBCWCX(Session session) : base(session) { }
        public string Name { get; set; }
        public string DYPortOid { get; set; }
        public ZPPUBCompany CreateCompany { get; set; }
        /// <summary>
        /// GetCollection looks the collection up by the string passed, which matches the property
        /// name; renaming one without the other breaks the link.
        /// </summary>
        public XPCollection<ZPPUBCWCXBook> ZPPUBCWCXBooks { get { return GetCollection<ZPPUBCWCXBook>("ZPPUBCWCXBooks"); } }
    }

    public class ZPPUBCWCXBook : ZPLiteBase
    {
        public ZPPUBCWCXBook(Session session) : base(session) { }
        /// <summary>
        /// Keeps the book's Oid as text, not as a reference to ZPAUDAccountBook.
        /// </summary>
        public string ZPAUDAccountBookOid { get; set; }
        public string ZPAUDAccountBookName { get; set; }
    }

    public class ZPAUDAccountBook : ZPLiteBase
    {
        public ZPAUDAccountBook(Session session) : base(session) { }
        public ZPPUBMBGroup ZPPUBMBGroup { get; set; }
    }

    /// <summary>The template combination of an account book.</summary>
    public class ZPPUBMBGroup : ZPLiteBase
    {
        public ZPPUBMBGroup(Session session) : base(session) { }
        public ZPPUBSubjectTPLMaster ZPPUBSubjectTPLMaster { get; set; }
        public ZPPUBGZDGTPLMaster ZPPUBGZDGTPLMaster { get; set; }
        /// <summary>
        /// Unlike the two masters above, this master is kept only as its Guid key, so reaching it
        /// takes a lookup by key.
        /// </summary>
        public Guid ZPPUBZNCZTPLMaster { get; set; }
    }

    public class ZPPUBSubjectTPLMaster : ZPLiteBase
    {
        public ZPPUBSubjectTPLMaster(Session session) : base(session) { }
    }

    public class ZPPUBSubjectTPLItem : ZPLiteBase
    {
        public ZPPUBSubjectTPLItem(Session session) : base(session) { }
        public ZPPUBSubjectTPLMaster ZPPUBSubjectTPLMaster { get; set; }
        public string Code { get; set; }
        public string FullName { get; set; }
    }

    public class ZPPUBGZDGTPLMaster : ZPLiteBase
    {
        public ZPPUBGZDGTPLMaster(Session session) : base(session) { }
    }

    public class ZPPUBGZDGTPLItem : ZPLiteBase
    {
        public ZPPUBGZDGTPLItem(Session session) : base(session) { }
        public ZPPUBGZDGTPLMaster ZPPUBGZDGTPLMaster { get; set; }
        public bool AutoMake { get; set; }
        /// <summary>
        /// SJCXDG_SJCX_MBRead copies Code and Name onto each workpaper it makes and skips a
        /// template whose Code already has a workpaper in the book.
        /// </summary>
        public string Code { get; set; }
        public string Name { get; set; }
    }

    public class ZPPUBGZDGTPLItemGroup : ZPLiteBase
    {
        public ZPPUBGZDGTPLItemGroup(Session session) : base(session) { }
        public ZPPUBGZDGTPLMaster ZPPUBGZDGTPLMaster { get; set; }
        public XPCollection<ZPPUBGZDGTPLItemGroupItem> ZPPUBGZDGTPLItemGroupItems { get { return GetCollection<ZPPUBGZDGTPLItemGroupItem>("ZPPUBGZDGTPLItemGroupItems"); } }
    }

    public class ZPPUBGZDGTPLItemGroupItem : ZPLiteBase
    {
        public ZPPUBGZDGTPLItemGroupItem(Session session) : base(session) { }
        public ZPPUBGZDGTPLItem IncludeZPPUBGZDGTPLItem { get; set; }
    }

    public class ZPPUBZNCZTPLMaster : ZPLiteBase
    {
        public ZPPUBZNCZTPLMaster(Session session) : base(session) { }
    }

    public class ZPPUBZNCZTPLItem : ZPLiteBase
    {
        public ZPPUBZNCZTPLItem(Session session) : base(session) { }
        public ZPPUBZNCZTPLMaster ZPPUBZNCZTPLMaster { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }

    public class ZPAUDVoucherSubject : ZPLiteBase
    {
        public ZPAUDVoucherSubject(Session session) : base(session) { }
        public ZPAUDAccountBook ZPAUDAccountBook { get; set; }
        public ushort Year { get; set; }
        public string OldCode { get; set; }
        public string FullName { get; set; }
        public bool WBBZ { get; set; }
        public bool SLBZ { get; set; }
        public bool Check1 { get; set; }
        public bool Check2 { get; set; }
        public bool Check3 { get; set; }
        public bool Check4 { get; set; }
        public bool Check5 { get; set; }
        public int CheckCount { get; set; }
    }

    public class ZPAUDCheckCode : ZPLiteBase
    {
        public ZPAUDCheckCode(Session session) : base(session) { }
        public ZPAUDAccountBook ZPAUDAccountBook { get; set; }
        /// <summary>
        /// EnumAudCheckModel has no member with value 0, so a new check code holds a number outside
        /// the named values until CheckModel is set.
        /// </summary>
        public EnumAudCheckModel CheckModel { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }

    public class ZPPUBQSGSBDS : ZPLiteBase
    {
        public ZPPUBQSGSBDS(Session session) : base(session) { }
        public string BDS { get; set; }
        /// <summary>
        /// A new record starts at 未设置, the enum's first member.
        /// </summary>
        public EnumAudQSMBBDSLX AudQSMBBDSLX { get; set; }
    }

    /// <summary>The settings of the audit-platform dialog, kept per machine/user tag and operation.</summary>
    public class ZPPUB_JSPTJH_Sel : ZPLiteBase
    {
        public ZPPUB_JSPTJH_Sel(Session session) : base(session) { }
        public string UserOid { get; set; }
        /// <summary>
        /// The example sets this to the chosen project on the dialog's current object before
        /// pressing OK.
        /// </summary>
        public ZPPUBDBCWCX SelDBDefine { get; set; }
        public EnumJSPTCZ JSPTCZ { get; set; }
        public EnumJSPTLJLX JSPTLJLX { get; set; }
        public string httpIP { get; set; }
    }

    public class ZPPUBBZDJSHBase : ZPLiteBase
    {
        public ZPPUBBZDJSHBase(Session session) : base(session) { }
        /// <summary>
        /// ZPUtilsXaf.ZPPUBBZDJSHBase_Pro sets user, date, level and state together in one call;
        /// FHYJAll is not among them.
        /// </summary>
        public ZPPUBMyUser AuditUser { get; set; }
        public DateTime AuditDate { get; set; }
        public string FHYJAll { get; set; }
        public EnumXAFSHQX XAFSHQX { get; set; }
        /// <summary>
        /// A new record starts at 编制中, the first member of EnumAUDDGZT.
        /// </summary>
        public EnumAUDDGZT AUDDGZT { get; set; }
    }

    /// <summary>A workpaper of a project and account book.</summary>
    public class ZPPUBAUDGZDG : ZPPUBBZDJSHBase
    {
        public ZPPUBAUDGZDG(Session session) : base(session) { }
        /// <summary>
        /// The project is a reference, but the book is kept as its Oid text;
        /// Get_Current_CWCX_Account_TJ and SJCXDG_SJCX_MBRead filter on both.
        /// </summary>
        public ZPPUBDBCWCX ZPPUBDBCWCX { get; set; }
        public string ZPAUDAccountBookOid { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string SJWT { get; set; }
        public string FGZY { get; set; }
        public string FXWT { get; set; }
        public ZPPUBMyUser CreateUser { get; set; }
        public DateTime CreateDate { get; set; }
        public string ReMark { get; set; }
        public XPCollection<ZPPUBAUDGZDG_SJCG> ZPPUBAUDGZDG_SJCGs { get { return GetCollection<ZPPUBAUDGZDG_SJCG>("ZPPUBAUDGZDG_SJCGs"); } }
        public XPCollection<ZPPUBGZDG_SJZJ> ZPPUBGZDG_SJZJs { get { return GetCollection<ZPPUBGZDG_SJZJ>("ZPPUBGZDG_SJZJs"); } }
        public XPCollection<ZPPUBGZDG_GZJL> ZPPUBGZDG_GZJLs { get { return GetCollection<ZPPUBGZDG_GZJL>("ZPPUBGZDG_GZJLs"); } }
    }

    public class ZPPUBAUDGZDG_SJCG : ZPLiteBase
    {
        public ZPPUBAUDGZDG_SJCG(Session session) : base(session) { }
        public int SeqId { get; set; }
        public ZPPUBSJCGZBMB ZPPUBSJCGZBMB { get; set; }
        public ZPPUBSJCGZBMBItem ZPPUBSJCGZBMBItem { get; set; }
        public decimal ZBSJ { get; set; }
        public string ReMark { get; set; }
    }

    public class ZPPUBSJCGZBMB : ZPLiteBase
    {
        public ZPPUBSJCGZBMB(Session session) : base(session) { }
        public string DYPortOid { get; set; }
    }

    public class ZPPUBSJCGZBMBItem : ZPLiteBase
    {
        public ZPPUBSJCGZBMBItem(Session session) : base(session) { }
        public string DYPortOid { get; set; }
    }

    /// <summary>An audit evidence of a workpaper.</summary>
    public class ZPPUBGZDG_SJZJ : ZPLiteBase
    {
        public ZPPUBGZDG_SJZJ(Session session) : base(session) { }
        public string Name { get; set; }
        /// <summary>
        /// The FileData is made in the owner's session, as the example does; ZPGetDocExt reads its
        /// FileName.
        /// </summary>
        public FileData File { get; set; }
        public string ZJLX { get; set; }
        public ZPPUBMyUser QZUser { get; set; }
        public DateTime QZDate { get; set; }
        public string ZJLY { get; set; }
        public string ReMark { get; set; }
    }

    /// <summary>An audit work record of a workpaper.</summary>
    public class ZPPUBGZDG_GZJL : ZPLiteBase
    {
        public ZPPUBGZDG_GZJL(Session session) : base(session) { }
        public string Name { get; set; }
        public FileData File { get; set; }
        public string ZJLY { get; set; }
        public ZPPUBMyUser CreateUser { get; set; }
        public DateTime CreateDate { get; set; }
        public string ReMark { get; set; }
    }

    /// <summary>Yes/no options of the application.</summary>
    public class ZPPUBParaOther : ZPLiteBase
    {
        public ZPPUBParaOther(Session session) : base(session) { }
        /// <summary>
        /// ZPUtilsView.DCZP_Set sets every bool member of a view's type to one value, so on a view
        /// of this class it changes these flags together.
        /// </summary>
        public bool ZDBC { get; set; }
        public bool XSTS { get; set; }
        public bool DYYL { get; set; }
    }

    public class ZPPUBParaUser : ZPLiteBase
    {
        public ZPPUBParaUser(Session session) : base(session) { }
        public ZPPUBMyUser ZPPUBMyUser { get; set; }
        /// <summary>
        /// One record per user; Get_ZPPUBParaUser finds it by user and makes one when none exists.
        /// </summary>
        public EnumXAFYesNo YJZBBZ { get; set; }
    }

    /// <summary>A navigation function record.</summary>
    public class ZPPUBFunAll : ZPLiteBase
    {
        public ZPPUBFunAll(Session session) : base(session) { }
        /// <summary>
        /// RunFunAll passes FunID, ViewID and ViewSSMK to each module's ZPRun_NAV; a null FunID
        /// goes as an empty string.
        /// </summary>
        public string FunID { get; set; }
        public string ViewID { get; set; }
        public AppEnumViewSSMK ViewSSMK { get; set; }
        public EnumXAFFunType XAFFunType { get; set; }
        public EnumXAFFunNianType XAFFunNianType { get; set; }
        public EnumXAFOtherViewFun XAFOtherViewFun { get; set; }
        /// <summary>
        /// A template item kept by Guid key, not by reference.
        /// </summary>
        public Guid ZPPUBGZDGTPLItem { get; set; }
        public string MBCode { get; set; }
    }

    /// <summary>A search over the objects of one type; DoSearch puts those that fit Criteria in the results.</summary>
    public class ZPPUBCategoryGL_SearchClass : ZPLiteBase
    {
        public ZPPUBCategoryGL_SearchClass(Session session) : base(session) { }
        public string Criteria { get; set; }
        public string ObjectTypeName { get; set; }
        public XPCollection<ZPPUBCategoryGLDST> SearchClassResultDST { get { return GetCollection<ZPPUBCategoryGLDST>("SearchClassResultDST"); } }

        public void DoSearch()
        {
            // ObjectTypeName must be a full type name in the assembly that holds ZPLiteBase, such
            // as pellavel.Module.pub.ZPPUBAUDGZDG; with throwOnError true an unknown name throws
            // instead of giving null.
            Type objectType = typeof(ZPLiteBase).Assembly.GetType(ObjectTypeName, true);
            // The foreach casts each found object to ZPLiteBase, so a type outside that hierarchy
            // throws; Criteria is parsed as XPO criteria text.
            foreach (ZPLiteBase obj in new XPCollection(Session, objectType, CriteriaOperator.Parse(Criteria)))
            {
                // Each match adds a new result holding only its Oid, in the same session. Earlier
                // results are not cleared, so a second run adds the matches again, and nothing
                // here commits.
                SearchClassResultDST.Add(new ZPPUBCategoryGLDST(Session) { SRCOid = obj.Oid });
            }
        }
    }

    public class ZPPUBCategoryGLDST : ZPLiteBase
    {
        public ZPPUBCategoryGLDST(Session session) : base(session) { }
        public Guid SRCOid { get; set; }
    }
}
