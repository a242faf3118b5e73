/*
 * Adds two review actions to the list view "ZPPUBXMZYssjd_allZPPUBAUDGZDGs_ListView". One action
 * opens the current row as a popup detail view in its own object space. The other passes each
 * selected row, the current user and UserXAFSHQX to ZPUtilsXaf.ZPPUBBZDJSHBase_Pro with
 * EnumAUDDGZT.已复核修订, then commits and refreshes. OnActivated reads UserXAFSHQX before either
 * action can run; that value both hides the actions and is passed to the batch handler.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Actions;

namespace pellavel.Module.pub
{
    public class ZPPUBXMZYssjd_GZDGVC : ViewController
    {
        private System.ComponentModel.IContainer components;
        SimpleAction ZPPUBXMZYssjd_GZDGVC_PLTY_SimpleAction;
        SimpleAction ZPPUBXMZYssjd_GZDGVC_FHYJ_SimpleAction;
        /// <summary>
        /// Holds the lowest level until OnActivated replaces it.
        /// </summary>
        EnumXAFSHQX UserXAFSHQX = EnumXAFSHQX.会计员;

        public ZPPUBXMZYssjd_GZDGVC()
        {
            InitializeComponent();
            this.RegisterActions(components);

            this.TargetViewId = "ZPPUBXMZYssjd_allZPPUBAUDGZDGs_ListView";
        }
        protected override void OnActivated()
        {
            base.OnActivated();
            UserXAFSHQX = ZPUtilsCWXMQX.Get_SHQ_CWCX();
            // Both actions need a level strictly above 会计员, so this comparison depends on the
            // order of the enum's members.
            ZPPUBXMZYssjd_GZDGVC_FHYJ_SimpleAction.Active.SetItemValue("ZPEnaled", !ZPUtilsCore.Test_QueryView(View)
    && UserXAFSHQX > EnumXAFSHQX.会计员);
            ZPPUBXMZYssjd_GZDGVC_PLTY_SimpleAction.Active.SetItemValue("ZPEnaled", !ZPUtilsCore.Test_QueryView(View)
     && UserXAFSHQX > EnumXAFSHQX.会计员);
        }

        private void ZPPUBXMZYssjd_GZDGVC_FHYJ_SimpleAction_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            // A separate object space lets the popup save or cancel without touching the list's
            // unsaved state; it is disposed by hand on the early return because no view takes it
            // over then.
            var msos = this.Application.CreateObjectSpace();
            ZPPUBAUDGZDG _CurrentObject = (ZPPUBAUDGZDG)ZPUtilsCore.CurrentObj(View);
            if(ZPUtilsCore.ZPTestObjNull(_CurrentObject))
            {
                msos.Dispose();
                return;
            }
            // Objects belong to a single object space, so the row is fetched again by Oid into
            // msos before the detail view is built on it.
            _CurrentObject = msos.GetObjectByKey<ZPPUBAUDGZDG>(_CurrentObject.Oid);
            e.ShowViewParameters.CreatedView = ZpmainRemoteClient.ZPApplication
      .CreateDetailView(msos, "ZPPUBBZDJSHBase_DetailView", true, _CurrentObject);
            ZPUtilsXaf.ZPPopupDVView(e.ShowViewParameters);


        }
        private void ZPPUBXMZYssjd_GZDGVC_PLTY_SimpleAction_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            // The user is loaded from the same object space as the selected rows, so it can be
            // assigned to them.
            ZPPUBMyUser CurrUser = base.ObjectSpace.GetObjectByKey<ZPPUBMyUser>(DevExpress.ExpressApp.SecuritySystem.CurrentUserId);
            foreach (ZPPUBBZDJSHBase CurrentObject in ZPUtilsCore.eSelectedObj(e.SelectedObjects))
            {
                ZPUtilsXaf.ZPPUBBZDJSHBase_Pro(CurrentObject, CurrUser, UserXAFSHQX, EnumAUDDGZT.已复核修订);
            }
            View.ObjectSpace.CommitChanges();
            View.ObjectSpace.Refresh();
            ZPUtilsCore.SetRefreshTable(View.ObjectTypeInfo.Type);
        }

        /// <summary>
        /// Disposing the container also disposes both actions it owns.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates both actions inside the components container, which the constructor then
        /// registers as a whole.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ZPPUBXMZYssjd_GZDGVC_PLTY_SimpleAction = new SimpleAction(components);
            ZPPUBXMZYssjd_GZDGVC_FHYJ_SimpleAction = new SimpleAction(components);

            ZPPUBXMZYssjd_GZDGVC_PLTY_SimpleAction.Caption = "批量复核";
            ZPPUBXMZYssjd_GZDGVC_PLTY_SimpleAction.Category = "ZPTool2";
            ZPPUBXMZYssjd_GZDGVC_PLTY_SimpleAction.ConfirmationMessage = "你确定执行全部同意处理吗？";
            ZPPUBXMZYssjd_GZDGVC_PLTY_SimpleAction.Id = "ZPPUBXMZYssjd_GZDGVC_PLTY_SimpleAction";
            ZPPUBXMZYssjd_GZDGVC_PLTY_SimpleAction.ImageName = "复核";
            ZPPUBXMZYssjd_GZDGVC_PLTY_SimpleAction.PaintStyle = ActionItemPaintStyle.Image;
            ZPPUBXMZYssjd_GZDGVC_PLTY_SimpleAction.Shortcut = null;
            ZPPUBXMZYssjd_GZDGVC_PLTY_SimpleAction.Tag = null;
            ZPPUBXMZYssjd_GZDGVC_PLTY_SimpleAction.TargetObjectsCriteria = null;
            ZPPUBXMZYssjd_GZDGVC_PLTY_SimpleAction.TargetViewId = "";
            ZPPUBXMZYssjd_GZDGVC_PLTY_SimpleAction.ToolTip = "批量复核同意处理";
            ZPPUBXMZYssjd_GZDGVC_PLTY_SimpleAction.TypeOfView = null;
            ZPPUBXMZYssjd_GZDGVC_PLTY_SimpleAction.Execute += new SimpleActionExecuteEventHandler(ZPPUBXMZYssjd_GZDGVC_PLTY_SimpleAction_Execute);

            ZPPUBXMZYssjd_GZDGVC_FHYJ_SimpleAction.Caption = "复核意见";
            ZPPUBXMZYssjd_GZDGVC_FHYJ_SimpleAction.Category = "ZPTool2";
            ZPPUBXMZYssjd_GZDGVC_FHYJ_SimpleAction.ConfirmationMessage = null;
            ZPPUBXMZYssjd_GZDGVC_FHYJ_SimpleAction.Id = "ZPPUBXMZYssjd_GZDGVC_FHYJ_SimpleAction";
            ZPPUBXMZYssjd_GZDGVC_FHYJ_SimpleAction.ImageName = "复核1";
            ZPPUBXMZYssjd_GZDGVC_FHYJ_SimpleAction.PaintStyle = ActionItemPaintStyle.Image;
            ZPPUBXMZYssjd_GZDGVC_FHYJ_SimpleAction.Shortcut = null;
            ZPPUBXMZYssjd_GZDGVC_FHYJ_SimpleAction.Tag = null;
            ZPPUBXMZYssjd_GZDGVC_FHYJ_SimpleAction.TargetObjectsCriteria = null;
            ZPPUBXMZYssjd_GZDGVC_FHYJ_SimpleAction.TargetViewId = "";
            ZPPUBXMZYssjd_GZDGVC_FHYJ_SimpleAction.ToolTip = "复核意见及驳回处理";
            ZPPUBXMZYssjd_GZDGVC_FHYJ_SimpleAction.TypeOfView = null;
            ZPPUBXMZYssjd_GZDGVC_FHYJ_SimpleAction.Execute += new SimpleActionExecuteEventHandler(ZPPUBXMZYssjd_GZDGVC_FHYJ_SimpleAction_Execute);

            this.TargetViewId = "ZPPUBXMZYssjd_allZPPUBAUDGZDGs_ListView";
            this.TargetViewType = ViewType.ListView;
            this.TypeOfView = typeof(ListView);
        }
    }
}
