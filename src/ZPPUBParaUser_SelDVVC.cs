/*
 * Adds two buttons to detail views of ZPPUBParaOther, one captioned "全选" and one captioned "全不选".
 * Each button takes the view's current object and passes it to ZPUtilsView.DCZP_Set, the first
 * with true and the second with false. Each then commits the view's object space at once.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Actions;

namespace pellavel.Module.pub
{
    public class ZPPUBParaUser_SelDVVC : ViewController
    {
        SimpleAction ZPPUBParaUser_SelAllDVVC_SimpleAction;
        SimpleAction ZPPUBParaUser_SelNoDVVC_SimpleAction;
        /// <summary>
        /// Both actions are built and registered the same way and differ only in caption, image, id
        /// and handler; "PopupActions" is the category that XAF shows among a popup window's
        /// buttons.
        /// </summary>
        public ZPPUBParaUser_SelDVVC()
        {
            ZPPUBParaUser_SelAllDVVC_SimpleAction = new SimpleAction(this.Container);
            ZPPUBParaUser_SelAllDVVC_SimpleAction.Caption = "全选";
            ZPPUBParaUser_SelAllDVVC_SimpleAction.Category = "PopupActions";
            ZPPUBParaUser_SelAllDVVC_SimpleAction.Id = "ZPPUBParaUser_SelAllDVVC_SimpleAction";
            ZPPUBParaUser_SelAllDVVC_SimpleAction.ImageName = "检查B";
            ZPPUBParaUser_SelAllDVVC_SimpleAction.PaintStyle = ActionItemPaintStyle.Image;
            ZPPUBParaUser_SelAllDVVC_SimpleAction.Execute += new SimpleActionExecuteEventHandler(ZPPUBParaOther_SelAllDVVC_SimpleAction_Execute);

            RegisterActions(ZPPUBParaUser_SelAllDVVC_SimpleAction);

            ZPPUBParaUser_SelNoDVVC_SimpleAction = new SimpleAction(this.Container);
            ZPPUBParaUser_SelNoDVVC_SimpleAction.Caption = "全不选";
            ZPPUBParaUser_SelNoDVVC_SimpleAction.Category = "PopupActions";
            ZPPUBParaUser_SelNoDVVC_SimpleAction.Id = "ZPPUBParaUser_SelNoDVVC_SimpleAction";
            ZPPUBParaUser_SelNoDVVC_SimpleAction.ImageName = "执行5";
            ZPPUBParaUser_SelNoDVVC_SimpleAction.PaintStyle = ActionItemPaintStyle.Image;
            ZPPUBParaUser_SelNoDVVC_SimpleAction.Execute += new SimpleActionExecuteEventHandler(ZPPUBParaOther_SelNoDVVC_SimpleAction_Execute);

            RegisterActions(ZPPUBParaUser_SelNoDVVC_SimpleAction);

            TargetViewType = ViewType.DetailView;
            TypeOfView = typeof(DetailView);
            // Limiting the controller to ZPPUBParaOther detail views is what lets both handlers
            // cast the current object to that type.
            TargetObjectType = typeof(ZPPUBParaOther);
        }
        /// <summary>
        /// Only calls the base method; no action state is set per view.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
        }

        private void ZPPUBParaOther_SelAllDVVC_SimpleAction_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            ZPPUBParaOther Obj = (ZPPUBParaOther)ZPUtilsCore.CurrentObj(this.View);
            ZPUtilsView.DCZP_Set(View, Obj, true);
            // Committing here saves the change without the user pressing a save button, so closing
            // the popup does not discard it.
            this.View.ObjectSpace.CommitChanges();
        }
        private void ZPPUBParaOther_SelNoDVVC_SimpleAction_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            ZPPUBParaOther Obj = (ZPPUBParaOther)ZPUtilsCore.CurrentObj(this.View);
            // The same as the handler above, except that it passes false.
            ZPUtilsView.DCZP_Set(View, Obj, false);
            this.View.ObjectSpace.CommitChanges();
        }
    }
}
