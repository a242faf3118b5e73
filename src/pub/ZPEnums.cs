/*
 * Enumerations shared across the modules. Several are used through their member names as text, so
 * renaming a member changes behavior: EnumDll names find modules, EnumXAFViewSelFun names serve as
 * function ids, and EnumView and EnumDefaultView names build view ids.
 */
namespace pellavel.Module.pub
{
    /// <summary>
    /// RunNBFun appends Module to the name, so AUD looks for a loaded module whose type name is
    /// AUDModule.
    /// </summary>
    public enum EnumDll { zperpaudMB, PUB, AUD, AudHYBB, AUDZT, DB }
    /// <summary>Review levels, lowest first.</summary>
    public enum EnumXAFSHQX { 会计员, 复核员, 主审 }
    public enum EnumAUDDGZT { 编制中, 已复核修订 }
    public enum EnumJSPTLJLX { 本地文件, HTTP }
    public enum EnumJSPTCZ { 导出底稿集合数据, 导入WEBSERVICE服务器数据 }
    public enum EnumSingleSel { 科目代码, 底稿代码集合, 查询插入集合_文本类, 查询插入集合_数量类, 查询插入集合_辅助核算类, 查询插入集合1, 查询插入集合2 }
    public enum EnumDualList { 科目对照明细, 查询插入集合_文本类, 查询插入集合_数量类, 查询插入集合_辅助核算类, 查询插入集合1, 查询插入集合2, 审核人名单, 审计方式2, 审计方式4, 审计方式5 }
    /// <summary>
    /// Values start at 1, so a default field of this type, 0, matches no member.
    /// </summary>
    public enum EnumAudCheckModel { AudCheckCode1 = 1, AudCheckCode2 = 2, AudCheckCode3 = 3, AudCheckCode4 = 4, AudCheckCode5 = 5 }
    public enum EnumAudQSMBBDSLX { 未设置, AudLJ_GZDG_Init, AudLJ_MBModel3 }
    public enum EnumClass { PUBQSGSBDS, AudDGMBGroup, AudAccountBook, AudVoucherSubject }
    public enum EnumJTCZFS { 首次建立集合, 追加集合 }
    public enum EnumXAFViewSelFun { DG_To_CW_MB, JSPT_DGDC_Pro, JSPT_XMDR_Pro }
    public enum EnumAudDGJZRQ { 不操作 }
    public enum EnumXAFWin { MDI, NAV }
    public enum EnumXAF { 标准版, 广和版 }
    public enum EnumXAFDRMode { 审计会计项目 }
    public enum EnumView { AudZHPJ_DetailView, AUDGZDG_ListView, AUDHYBB_ListView }
    public enum EnumXAFFunType { 未设置, aud_CalGZDG, aud_CalGZDG_MPP, AUD_AudHYBB, MakeZNCZFunctionView, XAFOtherFun }
    public enum EnumXAFOtherViewFun
    {
        未设置, 一键准备审计轨迹, 账龄分析, 生成会议报表, 一键执行审计, 一键准备执行审计, 底稿打印_抬头显示, 底稿打印_底稿固定步骤ID,
        利用专家组审计中心工作, 利用内部审计工作, 利用服务机构工作, 分析被审计单位信息, 销售购货对账, 汇总评价, 底稿数据收集, 审计轨迹查看,
        审计轨迹上收数据, 审计轨迹下收数据, 审计轨迹打包, 智能查账
    }
    public enum EnumXAFYesNo { 是, 否 }
    public enum EnumXAFShowForm { MDI }
    public enum EnumXAFNianMode { ZPApp3 }
    /// <summary>
    /// GetXAFCWCXNian turns these into a start and end period.
    /// </summary>
    public enum EnumXAFFunNianType { 当期, 本年, 上年 }
    public enum EnumDefaultView { LookupListView }
    public enum AppEnumViewSSMK { PUB, AUDZT }
}
