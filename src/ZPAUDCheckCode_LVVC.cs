/*
 * Adds one toolbar action to the list view whose id is "ZPAUDCheckCode_ListView". When run, the
 * action gets the current account book and passes it with the key "HSTZ_QX" to
 * ZPUtilsFun.ZP_GetObject. It then shows a success message and reloads the view. OnActivated hides
 * the action whenever ZPUtilsCore.Test_QueryView reports a query view.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Actions;


namespace pellavel.Module.pub
{
    public class ZPAUDCheckCode_LVVC : ViewController
    {
        SimpleAction ZPAUDCheckCode_LVVC_SimpleAction;

        public ZPAUDCheckCode_LVVC()
        {
            ZPAUDCheckCode_LVVC_SimpleAction = new SimpleAction(this.Container);
            ZPAUDCheckCode_LVVC_SimpleAction.Caption = "取消辅助核算跨期调整";
            ZPAUDCheckCode_LVVC_SimpleAction.Category = "ZPTool2";
            ZPAUDCheckCode_LVVC_SimpleAction.Id = "ZPAUDCheckCode_LVVC_SimpleAction";
            ZPAUDCheckCode_LVVC_SimpleAction.ImageName = "重新6";
            // RequireSingleObject enables the action only when exactly one row is selected,
            // although the handler below never reads the selection.
            ZPAUDCheckCode_LVVC_SimpleAction.SelectionDependencyType = DevExpress.ExpressApp.Actions.SelectionDependencyType.RequireSingleObject;
            ZPAUDCheckCode_LVVC_SimpleAction.PaintStyle = ActionItemPaintStyle.Image;
            ZPAUDCheckCode_LVVC_SimpleAction.Execute += new SimpleActionExecuteEventHandler(ZPAUDCheckCode_LVVC_SimpleAction_Execute);

            RegisterActions(ZPAUDCheckCode_LVVC_SimpleAction);
            TargetViewType = ViewType.ListView;
            TypeOfView = typeof(ListView);
            TargetViewId = "ZPAUDCheckCode_ListView";
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            bool IsNotQueryView = !ZPUtilsCore.Test_QueryView(View);

            // The action is active only while every key in its Active list is true, so a false
            // "ZPEnaled" here hides it in query views.
            ZPAUDCheckCode_LVVC_SimpleAction.Active.SetItemValue("ZPEnaled", IsNotQueryView);
        }
        private void ZPAUDCheckCode_LVVC_SimpleAction_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            ZPAUDAccountBook Book = ZPUtilsaudZT.Get_ZPAUDAccountBook();

            ZPUtilsFun.ZP_GetObject(EnumDll.zperpaudMB, "HSTZ_QX", Book);
            ZPUtilsDialogC.ShowSuccMsg();
            // Refresh reloads the view's objects so the list shows their state after the call
            // above.
            this.View.ObjectSpace.Refresh();

        }

    }
}
