/*
 * Collects a project's audit workpapers and turns them into an XML manifest. Their evidence and
 * work-record attachments are written into a per-minute folder and zipped together with the
 * manifest. The zip is then either posted to the platform over HTTP or its folder is opened. A
 * first pass over the workpapers writes one element per workpaper and gathers all evidence and
 * work records into two lists. Two later passes write each attachment to disk and add a root-level
 * element only when that write succeeds. The XML document, the folder path, the list of written
 * files and the reused strValue buffer are shared across these passes, and the object space stays
 * open until every attachment has been read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using System.Xml;
using System.Net;

namespace pellavel.Module.pub
{
    public class ZPUtils_JSPT_DGDC
    {
        #region "处理空值"
        /// <summary>
        /// Returns a single space when the input is null or empty and otherwise returns the input
        /// unchanged, so null gives " " and "abc" gives "abc". A whitespace-only string is passed
        /// through as it is.
        /// </summary>
        public static String ZPStr_Pro(String impStr)
        {
            if (String.IsNullOrEmpty(impStr))
            {
                return " ";
            }
            else
            {
                return impStr;
            }
        }
        #endregion

        #region "doc文档导出"
        /// <summary>
        /// Needs a selection whose SelDBDefine is set and whose CreateCompany is set. If the
        /// project has no portal project ID, it shows an error and returns before any folder or
        /// file is created.
        /// </summary>
        public static void ExportWorkpapersToPlatform(ZPPUB_JSPTJH_Sel curZPPUB_JSPTJH_Sel)
        {
            ZPPUBDBCWCX curDBDefine = curZPPUB_JSPTJH_Sel.SelDBDefine;

            // Only the HTTP link type uploads the zip at the end. Any other type opens the export
            // folder instead.
            Boolean isJP = (curZPPUB_JSPTJH_Sel.JSPTLJLX == EnumJSPTLJLX.HTTP);

            IObjectSpace curOS = ZpmainRemoteClient.ZPApplication.CreateObjectSpace();
            // Selects the workpapers whose ZPPUBDBCWCX reference matches the project's Oid. Their
            // child collections are read later through this same session, so it must stay
            // undisposed until the attachment passes finish.
            XPCollection<ZPPUBAUDGZDG> curCOL = new XPCollection<ZPPUBAUDGZDG>(((XPObjectSpace)curOS).Session, CriteriaOperator.Parse("ZPPUBDBCWCX=?", curDBDefine.Oid), null);

            XmlDocument doc = new XmlDocument();
            XmlDeclaration decl = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
            doc.AppendChild(decl);

            string rootName = "底稿接口";
            //创建节点
            XmlElement root = doc.CreateElement(rootName);
            doc.AppendChild(root);
            root.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            // Evidence and work records from all workpapers are gathered here and handled after
            // the workpaper loop. This puts their root-level elements after every workpaper
            // element.
            List<ZPPUBGZDG_SJZJ> zpPUBGZDG_SJZJList = new List<ZPPUBGZDG_SJZJ>();
            List<ZPPUBGZDG_GZJL> zpPUBGZDG_GZJLList = new List<ZPPUBGZDG_GZJL>();
            XmlElement xmlitem;
            String strValue = String.Empty;
            // This ID is copied into every workpaper, evidence and work-record element. The object
            // space is disposed before the early return because nothing later will run.
            String curPortPrjID = curDBDefine.DYPortOid;
            if (String.IsNullOrEmpty(curPortPrjID))
            {
                ZPUtilsCore.ZPShowErrMessage("请先设置项目：" + "对应门户项目ID");
                curOS.Dispose();
                return;
            }
            // The folder name changes each minute. Two exports of the same project within one
            // minute share a folder, and attachments are then overwritten because they open with
            // FileMode.Create.
            String filePath = ZpmainRemoteClient.BakeUpPath + "\\项目底稿导出到平台\\"
                + curDBDefine.Name + "\\"
                + DateTime.Now.ToString("yyyyMMdd_HHmm") + "\\";
            // The project name may contain characters that are not allowed in a path, so a failed
            // create is ignored here. The existence check below handles that case. The manifest and
            // the zip are named after the project too, unless the folder falls back.
            String exportName = curDBDefine.Name + "_项目底稿导出";
            try
            {
                Directory.CreateDirectory(filePath);
            }
            catch
            {

            }
            // Falls back to a folder, manifest and zip without the project name. If this create
            // also fails, the exception is not caught and the export stops.
            if (!Directory.Exists(filePath))
            {
                filePath = ZpmainRemoteClient.BakeUpPath + "\\项目底稿导出到平台\\"
                + DateTime.Now.ToString("yyyyMMdd_HHmm") + "\\";
                Directory.CreateDirectory(filePath);
                exportName = "项目底稿导出";
            }
            List<String> zpFiles = new List<String>();
            String xmlPath;
            String zipPath;

            // Each workpaper becomes one 审计底稿 element under the root. Its children are written in
            // the fixed order below, followed by nested achievement, evidence and work-record
            // entries.
            foreach (ZPPUBAUDGZDG curSheet in curCOL)
            {
                //创建项目节点
                XmlElement oItemElement = doc.CreateElement("审计底稿");
                root.AppendChild(oItemElement);

                XmlElement oprj = doc.CreateElement("底稿ID");
                oprj.InnerText = curSheet.Oid.ToString();
                oItemElement.AppendChild(oprj);

                oprj = doc.CreateElement("项目ID");
                oprj.InnerText = curPortPrjID;
                oItemElement.AppendChild(oprj);

                oprj = doc.CreateElement("底稿名称");
                // Unlike most text fields here, the name is written directly without the ZPStr_Pro
                // space substitution.
                oprj.InnerText = curSheet.Name;
                oItemElement.AppendChild(oprj);

                oprj = doc.CreateElement("底稿索引号");
                oprj.InnerText = ZPStr_Pro(curSheet.Code);
                oItemElement.AppendChild(oprj);

                oprj = doc.CreateElement("顺序号");
                // The sequence number is always written as "0".
                oprj.InnerText = "0";
                oItemElement.AppendChild(oprj);

                oprj = doc.CreateElement("审计部门代码");
                // Both department code elements take the same value, the project creator company's
                // code.
                oprj.InnerText = ZPStr_Pro(curDBDefine.CreateCompany.Code);
                oItemElement.AppendChild(oprj);

                oprj = doc.CreateElement("审计组织实施部门代码");
                oprj.InnerText = ZPStr_Pro(curDBDefine.CreateCompany.Code);
                oItemElement.AppendChild(oprj);

                oprj = doc.CreateElement("底稿摘要");
                oprj.InnerText = ZPStr_Pro(curSheet.SJWT);
                oItemElement.AppendChild(oprj);

                oprj = doc.CreateElement("底稿事项");
                oprj.InnerText = ZPStr_Pro(curSheet.FGZY);
                oItemElement.AppendChild(oprj);

                oprj = doc.CreateElement("审计结论");
                oprj.InnerText = ZPStr_Pro(curSheet.FXWT);
                oItemElement.AppendChild(oprj);

                oprj = doc.CreateElement("审计员");
                oprj.InnerText = ZPUtilsCore.ZPObjToString(curSheet.CreateUser);
                oItemElement.AppendChild(oprj);

                oprj = doc.CreateElement("审计日期");
                oprj.InnerText = ZPUtilsDate.ZPDateToJHStr(curSheet.CreateDate);
                oItemElement.AppendChild(oprj);

                oprj = doc.CreateElement("复核人");

                // With no reviewer the value stays empty, and ZPStr_Pro turns it into a single
                // space.
                strValue = "";
                if (curSheet.AuditUser != null)
                {
                    strValue = ZPUtilsCore.ZPObjToString(curSheet.AuditUser);
                }
                strValue = ZPStr_Pro(strValue);

                oprj.InnerText = strValue;
                oItemElement.AppendChild(oprj);

                oprj = doc.CreateElement("复核意见");
                oprj.InnerText = ZPStr_Pro(curSheet.FHYJAll);
                oItemElement.AppendChild(oprj);

                // An unset review date is DateTime.MinValue and leaves the review-date element
                // out rather than writing a placeholder.
                strValue = "";
                if (curSheet.AuditDate != DateTime.MinValue)
                {
                    strValue = ZPUtilsDate.ZPDateToJHStr(curSheet.AuditDate);
                }
                if (!String.IsNullOrEmpty(strValue))
                {
                    oprj = doc.CreateElement("复核日期");
                    oprj.InnerText = strValue;
                    oItemElement.AppendChild(oprj);
                }

                oprj = doc.CreateElement("底稿来源");
                // The source element is always a single space.
                oprj.InnerText = " ";
                oItemElement.AppendChild(oprj);

                oprj = doc.CreateElement("备注");
                oprj.InnerText = ZPStr_Pro(curSheet.ReMark);
                oItemElement.AppendChild(oprj);

                oprj = doc.CreateElement("审计成果数量");
                // These three counts cover every child item. Evidence and work records without a
                // file, or whose write fails, get no root-level element later, so a count can
                // exceed the number of matching root entries.
                oprj.InnerText = curSheet.ZPPUBAUDGZDG_SJCGs.Count.ToString();
                oItemElement.AppendChild(oprj);

                oprj = doc.CreateElement("证据数量");
                oprj.InnerText = curSheet.ZPPUBGZDG_SJZJs.Count.ToString();
                oItemElement.AppendChild(oprj);

                oprj = doc.CreateElement("审计工作记录表格数量");
                oprj.InnerText = curSheet.ZPPUBGZDG_GZJLs.Count.ToString();
                oItemElement.AppendChild(oprj);

                if (curSheet.ZPPUBAUDGZDG_SJCGs.Count > 0)
                {
                    // Achievements are only described inline under their workpaper. They produce
                    // no file and no root-level element.
                    foreach (ZPPUBAUDGZDG_SJCG curZPPUBAUDGZDG_SJCG in curSheet.ZPPUBAUDGZDG_SJCGs)
                    {
                        XmlElement oms = doc.CreateElement("审计成果");
                        oItemElement.AppendChild(oms);

                        xmlitem = doc.CreateElement("ID");
                        xmlitem.InnerText = curZPPUBAUDGZDG_SJCG.Oid.ToString();
                        oms.AppendChild(xmlitem);

                        xmlitem = doc.CreateElement("序号");
                        xmlitem.InnerText = curZPPUBAUDGZDG_SJCG.SeqId.ToString();
                        oms.AppendChild(xmlitem);

                        xmlitem = doc.CreateElement("指标代码");
                        // When the indicator template is not set, the element is still appended
                        // with no text.
                        if (curZPPUBAUDGZDG_SJCG.ZPPUBSJCGZBMB != null)
                        {
                            xmlitem.InnerText = curZPPUBAUDGZDG_SJCG.ZPPUBSJCGZBMB.DYPortOid;
                        }
                        oms.AppendChild(xmlitem);

                        xmlitem = doc.CreateElement("分项指标代码");
                        if (curZPPUBAUDGZDG_SJCG.ZPPUBSJCGZBMBItem != null)
                        {
                            xmlitem.InnerText = curZPPUBAUDGZDG_SJCG.ZPPUBSJCGZBMBItem.DYPortOid.ToString();
                        }
                        oms.AppendChild(xmlitem);

                        xmlitem = doc.CreateElement("数值");
                        xmlitem.InnerText = curZPPUBAUDGZDG_SJCG.ZBSJ.ToString();
                        oms.AppendChild(xmlitem);

                        xmlitem = doc.CreateElement("备注");
                        xmlitem.InnerText = ZPStr_Pro(curZPPUBAUDGZDG_SJCG.ReMark);
                        oms.AppendChild(xmlitem);

                    }
                }

                if (curSheet.ZPPUBGZDG_SJZJs.Count > 0)
                {
                    foreach (ZPPUBGZDG_SJZJ curZPPUBGZDG_SJZJ in curSheet.ZPPUBGZDG_SJZJs)
                    {
                        // The nested evidence element carries only the ID. The full description is
                        // written later as a root-level element, and only if the attachment is
                        // saved.
                        zpPUBGZDG_SJZJList.Add(curZPPUBGZDG_SJZJ);

                        XmlElement oms = doc.CreateElement("审计证据");
                        oItemElement.AppendChild(oms);

                        xmlitem = doc.CreateElement("ID");
                        xmlitem.InnerText = curZPPUBGZDG_SJZJ.Oid.ToString();
                        oms.AppendChild(xmlitem);
                    }
                }
                if (curSheet.ZPPUBGZDG_GZJLs.Count > 0)
                {
                    foreach (ZPPUBGZDG_GZJL curZPPUBGZDG_GZJL in curSheet.ZPPUBGZDG_GZJLs)
                    {
                        zpPUBGZDG_GZJLList.Add(curZPPUBGZDG_GZJL);

                        XmlElement oms = doc.CreateElement("审计工作记录表格");
                        oItemElement.AppendChild(oms);

                        xmlitem = doc.CreateElement("ID");
                        xmlitem.InnerText = curZPPUBGZDG_GZJL.Oid.ToString();
                        oms.AppendChild(xmlitem);

                    }
                }
            }

            //逐一插入底稿附件
            foreach (ZPPUBGZDG_SJZJ curPUBGZDG_SJZJ in zpPUBGZDG_SJZJList)
            {
                // Evidence without a stored file is skipped completely: no file on disk, no zip
                // entry and no root-level element, though its ID still appears under its
                // workpaper.
                if (curPUBGZDG_SJZJ.File == null)
                {
                    continue;
                }

                //生成文件流
                String FilePathName = filePath + curPUBGZDG_SJZJ.Oid.ToString();

                // If the write fails, the file is not added to the zip list and no root-level
                // element is written for this evidence.
                try
                {
                    using (FileStream fs = new FileStream(FilePathName, FileMode.Create))
                    {
                        BinaryWriter w = new BinaryWriter(fs);
                        w.Write(curPUBGZDG_SJZJ.File.Content);
                        w.Close(); //关闭文件
                        fs.Close();
                    }
                    // Only files written successfully reach this list, so the zip holds exactly
                    // these plus the manifest.
                    zpFiles.Add(FilePathName);
                }
                catch
                {
                    continue;
                }


                // Root-level evidence elements sit beside the workpaper elements and are linked
                // back to them through the shared Oid.
                XmlElement oms = doc.CreateElement("审计证据");
                root.AppendChild(oms);

                xmlitem = doc.CreateElement("证据ID");
                xmlitem.InnerText = curPUBGZDG_SJZJ.Oid.ToString();
                oms.AppendChild(xmlitem);

                xmlitem = doc.CreateElement("项目ID");
                xmlitem.InnerText = curPortPrjID;
                oms.AppendChild(xmlitem);

                xmlitem = doc.CreateElement("证据名称");
                xmlitem.InnerText = curPUBGZDG_SJZJ.Name;
                oms.AppendChild(xmlitem);

                xmlitem = doc.CreateElement("证据类型");
                // Without an evidence type the value is a single space.
                strValue = " ";
                if (curPUBGZDG_SJZJ.ZJLX != null)
                {
                    strValue = curPUBGZDG_SJZJ.ZJLX.ToString();
                }
                xmlitem.InnerText = strValue;
                oms.AppendChild(xmlitem);

                xmlitem = doc.CreateElement("取证人");
                strValue = " ";
                if (curPUBGZDG_SJZJ.QZUser != null)
                {
                    strValue = curPUBGZDG_SJZJ.QZUser.ToString();
                }
                // This also covers a user whose ToString returns an empty string.
                strValue = ZPStr_Pro(strValue);
                xmlitem.InnerText = strValue;
                oms.AppendChild(xmlitem);

                strValue = "";
                // As with the review date, an unset collection date leaves the element out.
                if (curPUBGZDG_SJZJ.QZDate != DateTime.MinValue)
                {
                    strValue = ZPUtilsDate.ZPDateToJHStr(curPUBGZDG_SJZJ.QZDate);
                }
                if (!String.IsNullOrEmpty(strValue))
                {
                    xmlitem = doc.CreateElement("取证日期");
                    xmlitem.InnerText = strValue;
                    oms.AppendChild(xmlitem);
                }

                xmlitem = doc.CreateElement("文件名称");
                // The file name equals the Oid, which matches both the name on disk and the zip
                // entry name.
                xmlitem.InnerText = curPUBGZDG_SJZJ.Oid.ToString();
                oms.AppendChild(xmlitem);

                xmlitem = doc.CreateElement("文件类型");
                xmlitem.InnerText = ZPUtilsFile.ZPGetDocExt(curPUBGZDG_SJZJ.File);
                oms.AppendChild(xmlitem);

                xmlitem = doc.CreateElement("证据来源");
                xmlitem.InnerText = ZPStr_Pro(curPUBGZDG_SJZJ.ZJLY);
                oms.AppendChild(xmlitem);

                xmlitem = doc.CreateElement("备注");
                xmlitem.InnerText = ZPStr_Pro(curPUBGZDG_SJZJ.ReMark);
                oms.AppendChild(xmlitem);
            }

            // Work records follow the same pattern as evidence. A missing file or a failed write
            // skips the record, and only written files get a root-level element.
            foreach (ZPPUBGZDG_GZJL curPUBGZDG_GZJL in zpPUBGZDG_GZJLList)
            {
                if (curPUBGZDG_GZJL.File == null)
                {
                    continue;
                }

                //生成文件流
                String FilePathName = filePath + curPUBGZDG_GZJL.Oid.ToString();

                try
                {
                    using (FileStream fs = new FileStream(FilePathName, FileMode.Create))
                    {
                        BinaryWriter w = new BinaryWriter(fs);
                        w.Write(curPUBGZDG_GZJL.File.Content);
                        w.Close(); //关闭文件
                        fs.Close();
                    }
                    zpFiles.Add(FilePathName);
                }
                catch
                {
                    continue;
                }


                //将说明文件插入XML
                XmlElement oexcelitem = doc.CreateElement("审计工作记录表格");
                root.AppendChild(oexcelitem);

                xmlitem = doc.CreateElement("审计工作记录表格ID");
                xmlitem.InnerText = curPUBGZDG_GZJL.Oid.ToString();
                oexcelitem.AppendChild(xmlitem);

                xmlitem = doc.CreateElement("项目ID");
                xmlitem.InnerText = curPortPrjID;
                oexcelitem.AppendChild(xmlitem);

                xmlitem = doc.CreateElement("名称");
                xmlitem.InnerText = curPUBGZDG_GZJL.Name;
                oexcelitem.AppendChild(xmlitem);

                xmlitem = doc.CreateElement("文件类型");
                xmlitem.InnerText = ZPUtilsFile.ZPGetDocExt(curPUBGZDG_GZJL.File);
                oexcelitem.AppendChild(xmlitem);

                xmlitem = doc.CreateElement("文件名称");
                xmlitem.InnerText = curPUBGZDG_GZJL.Oid.ToString();
                oexcelitem.AppendChild(xmlitem);

                xmlitem = doc.CreateElement("来源");
                xmlitem.InnerText = ZPStr_Pro(curPUBGZDG_GZJL.ZJLY);
                oexcelitem.AppendChild(xmlitem);

                xmlitem = doc.CreateElement("审计员");
                strValue = " ";
                if (curPUBGZDG_GZJL.CreateUser != null)
                {
                    strValue = curPUBGZDG_GZJL.CreateUser.ToString();
                }
                strValue = ZPStr_Pro(strValue);
                xmlitem.InnerText = strValue;
                oexcelitem.AppendChild(xmlitem);

                strValue = "";
                // An unset creation date leaves out the generation-date element.
                if (curPUBGZDG_GZJL.CreateDate != DateTime.MinValue)
                {
                    strValue = ZPUtilsDate.ZPDateToJHStr(curPUBGZDG_GZJL.CreateDate);
                }
                if (!String.IsNullOrEmpty(strValue))
                {
                    xmlitem = doc.CreateElement("生成日期");
                    xmlitem.InnerText = strValue;
                    oexcelitem.AppendChild(xmlitem);
                    
                }

                xmlitem = doc.CreateElement("备注");
                xmlitem.InnerText = ZPStr_Pro(curPUBGZDG_GZJL.ReMark);
                oexcelitem.AppendChild(xmlitem);
            }

            // Every workpaper and attachment has been read, so the object space is released.
            curOS.Dispose();

            // The manifest is saved only after every attachment pass, so it lists exactly the
            // files written. It goes into the zip list last.
            xmlPath = filePath + "\\" + exportName + ".xml";
            doc.Save(xmlPath);
            zpFiles.Add(xmlPath);

            zipPath = filePath + "\\" + exportName + ".zip";
            // Each entry is stored under its bare file name, so the zip has a flat layout matching
            // the folder.
            using (ZipFile z = ZipFile.Create(zipPath))
            {
                // Entries are only queued between BeginUpdate and CommitUpdate. The archive is
                // written at commit.
                z.BeginUpdate();

                foreach (string obj in zpFiles)
                {
                    string fileName = Path.GetFileName(obj);
                    z.Add(obj, fileName);
                }
                try
                {
                    // If the commit fails, an error is shown and the method returns with neither
                    // an upload nor the folder being opened.
                    z.CommitUpdate();
                }
                catch (Exception ex)
                {
                    ZPUtilsCore.ZPShowErrMessage("生成压缩文件出错:" + ex.Message);
                    return;
                }
            }
            if (isJP)
            {
                try
                {

                    //使用HttpWebRequest类来发起上传请求             
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(curZPPUB_JSPTJH_Sel.httpIP + "JunShen/MessageService/SubmitDG");
                    request.Method = "POST";
                    request.ContentType = "application/x-zip-compressed";
                    Stream rsPost = request.GetRequestStream();
                    //将文件内容写入发送流     
                    byte[] bits = File.ReadAllBytes(zipPath);
                    rsPost.Write(bits, 0, bits.Length);
                    rsPost.Close();

                    //接收返回数据，判断是否发送成功             
                    using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                    {
                        StreamReader sr = new StreamReader(response.GetResponseStream());
                        // The response must be the text "true" or "false", otherwise Boolean.Parse
                        // throws and the catch shows the connection error. "false" means the
                        // platform refused the submission.
                        bool isAccepted = Boolean.Parse(sr.ReadToEnd());
                        if (!isAccepted)
                        {
                            ZPUtilsCore.ZPShowErrMessage("上报到审计作业平台失败:" + curDBDefine.Name);
                            return;
                        }


                    } 
                    // Reached only when the platform answers "true".
                    ZPUtilsCore.ShowSuccMsg("上报到审计作业平台操作完成:" + curDBDefine.Name);

                }
                catch (Exception ex)
                {

                    // Any failure is reported here as a connection problem, including a failed
                    // request, a failed stream read or an unparsable response.
                    ZPUtilsCore.ZPShowErrMessage("无法连接作业平台:" + ex.Message + "。请修改连接参数");
                }

            }
            else
            {
                // Without an HTTP link, the export stops with the files left in the folder, which
                // is opened for the user.
                ZPUtils.ShowDir(filePath);
            }
        }

        #endregion
    }
}
