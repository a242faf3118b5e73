// Stand-in for DevExpress XAF (application, modules, object spaces, views, frames, controllers,
// actions, type info, security) and XtraEditors' message box. A plain working replacement written
// from this project's callers: it hosts the module in a console process, with no windows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;

namespace DevExpress.ExpressApp
{
    public enum ViewType { Any, ListView, DetailView }
    public enum TargetWindow { Default, Current, NewWindow, NewModalWindow }
    public enum TemplateContext { Undefined, View, PopupWindow }

    /// <summary>True while every item is true.</summary>
    public class BoolList
    {
        readonly Dictionary<string, bool> items = new Dictionary<string, bool>();
        public void SetItemValue(string key, bool value) { items[key] = value; }
        public bool ResultValue { get { return items.Values.All(v => v); } }
    }

    public interface IObjectSpace : IDisposable
    {
        T CreateObject<T>();
        object CreateObject(Type type);
        T GetObjectByKey<T>(object key);
        T FindObject<T>(CriteriaOperator criteria);
        void CommitChanges();
        void Refresh();
    }

    public static class SecuritySystem
    {
        /// <summary>Set by the host's log-in.</summary>
        public static object CurrentUserId { get; set; }
    }

    public class XafTypesInfo
    {
        public static readonly XafTypesInfo Instance = new XafTypesInfo();
        /// <summary>
        /// A new TypeInfo is made on every call, so two calls for one type give different objects;
        /// XAF's types info keeps one per type.
        /// </summary>
        public ITypeInfo FindTypeInfo(Type type) { return new TypeInfo(type); }
    }

    public class ModuleBase : Component
    {
        public XafApplication Application { get; set; }
        public List<Type> RequiredModuleTypes { get; } = new List<Type>();
        public virtual void Setup(XafApplication application) { }
        protected internal virtual IEnumerable<Type> GetRegularTypes() { return Type.EmptyTypes; }
        protected internal virtual IEnumerable<Type> GetDeclaredExportedTypes() { return Type.EmptyTypes; }
    }

    public class XafApplication
    {
        readonly List<object> store = new List<object>();
        readonly List<Type> exportedTypes = new List<Type>();

        public XafApplication() { ShowViewStrategy = new ShowViewStrategy(this); }

        public List<ModuleBase> Modules { get; } = new List<ModuleBase>();
        public ShowViewStrategy ShowViewStrategy { get; }

        /// <summary>Adds the required modules (recursively), then sets every module up.</summary>
        public void Setup()
        {
            for (int i = 0; i < Modules.Count; i++)
            {
                foreach (Type type in Modules[i].RequiredModuleTypes)
                {
                    if (!Modules.Any(m => m.GetType() == type)) { Modules.Add((ModuleBase)Activator.CreateInstance(type)); }
                }
            }
            foreach (ModuleBase module in Modules)
            {
                module.Application = this;
                module.Setup(this);
                exportedTypes.AddRange((module.GetDeclaredExportedTypes() ?? Type.EmptyTypes).Concat(module.GetRegularTypes() ?? Type.EmptyTypes));
            }
        }

        /// <summary>All object spaces of one application see the same objects.</summary>
        public IObjectSpace CreateObjectSpace() { return new XPObjectSpace(new Session(store)); }

        /// <summary>
        /// isRoot is ignored by both view factories here; in XAF it decides whether the view owns
        /// its object space and disposes of it when the view closes.
        /// </summary>
        public ListView CreateListView(string listViewId, CollectionSourceBase collectionSource, bool isRoot)
        {
            return new ListView(listViewId, collectionSource);
        }

        public DetailView CreateDetailView(IObjectSpace objectSpace, string detailViewId, bool isRoot, object obj)
        {
            return new DetailView(detailViewId, objectSpace, obj);
        }

        public DetailView CreateDetailView(IObjectSpace objectSpace, object obj)
        {
            return CreateDetailView(objectSpace, obj.GetType().Name + "_DetailView", true, obj);
        }

        internal IEnumerable<Controller> CreateControllers(View view)
        {
            return exportedTypes.Where(t => typeof(ViewController).IsAssignableFrom(t))
                .Select(t => (ViewController)Activator.CreateInstance(t)).Where(c => c.Fits(view)).ToList();
        }
    }

    public class ShowViewStrategy
    {
        readonly XafApplication application;
        internal ShowViewStrategy(XafApplication application) { this.application = application; }

        /// <summary>Every frame shown, so a host can find it.</summary>
        public List<Frame> Frames { get; } = new List<Frame>();

        public void ShowView(ShowViewParameters parameters, ShowViewSource showViewSource)
        {
            // TargetWindow is never read and no window opens: the view only gets a frame added to
            // Frames, where XAF would show it in the current window, a new one or a modal popup as
            // TargetWindow asks.
            Frame frame = new Frame(parameters.CreatedView, parameters.Context);
            frame.Controllers.AddRange(application.CreateControllers(parameters.CreatedView).Concat(parameters.Controllers));
            Frames.Add(frame);
            foreach (Controller controller in frame.Controllers)
            {
                controller.Frame = frame;
                controller.Application = application;
                controller.OnActivated();
            }
        }
    }

    public class Frame
    {
        public Frame(View view, TemplateContext context)
        {
            View = view;
            Context = context;
        }
        public View View { get; }
        public TemplateContext Context { get; }
        public List<Controller> Controllers { get; } = new List<Controller>();
        public T GetController<T>() where T : Controller { return Controllers.OfType<T>().FirstOrDefault(); }
    }

    public class ShowViewParameters
    {
        public View CreatedView { get; set; }
        public TargetWindow TargetWindow { get; set; }
        public TemplateContext Context { get; set; }
        public List<Controller> Controllers { get; } = new List<Controller>();
    }

    public class ShowViewSource
    {
        /// <summary>
        /// Both arguments are dropped, where XAF's ShowViewSource keeps them as its SourceFrame and
        /// SourceAction.
        /// </summary>
        public ShowViewSource(Frame sourceFrame, ActionBase sourceAction) { }
    }

    public abstract class View
    {
        IList selectedObjects;

        protected View(string id, IObjectSpace objectSpace, Type objectType)
        {
            Id = id;
            ObjectSpace = objectSpace;
            ObjectTypeInfo = XafTypesInfo.Instance.FindTypeInfo(objectType);
        }

        public string Id { get; }
        public IObjectSpace ObjectSpace { get; }
        public ITypeInfo ObjectTypeInfo { get; }
        public BoolList AllowEdit { get; } = new BoolList();
        public object CurrentObject { get; set; }

        /// <summary>Setting the selection makes its first object the current one.</summary>
        public IList SelectedObjects
        {
            get { return selectedObjects ?? (CurrentObject == null ? new object[0] : new[] { CurrentObject }); }
            set
            {
                selectedObjects = value;
                CurrentObject = value.Count > 0 ? value[0] : null;
            }
        }
    }

    public class ListView : View
    {
        public ListView(string id, CollectionSourceBase collectionSource)
            : base(id, collectionSource.ObjectSpace, collectionSource.ObjectType)
        {
            CollectionSource = collectionSource;
        }
        public CollectionSourceBase CollectionSource { get; }
    }

    public class DetailView : View
    {
        public DetailView(string id, IObjectSpace objectSpace, object obj) : base(id, objectSpace, obj.GetType())
        {
            CurrentObject = obj;
        }
        public DevExpress.ExpressApp.Editors.ViewEditMode ViewEditMode { get; set; }
    }

    public abstract class CollectionSourceBase
    {
        protected CollectionSourceBase(IObjectSpace objectSpace, Type objectType)
        {
            ObjectSpace = objectSpace;
            ObjectType = objectType;
        }
        public IObjectSpace ObjectSpace { get; }
        public Type ObjectType { get; }
        public Dictionary<string, CriteriaOperator> Criteria { get; } = new Dictionary<string, CriteriaOperator>();

        /// <summary>The objects of the type that fit every named criteria.</summary>
        public IList List
        {
            get
            {
                return new XPCollection(((XPObjectSpace)ObjectSpace).Session, ObjectType, null).Cast<object>()
                    .Where(o => Criteria.Values.All(c => c == null || c.Fit(o))).ToList();
            }
        }
    }

    public class CollectionSource : CollectionSourceBase
    {
        public CollectionSource(IObjectSpace objectSpace, Type objectType) : base(objectSpace, objectType) { }
    }

    public class Controller : Component
    {
        public List<ActionBase> Actions { get; } = new List<ActionBase>();
        public XafApplication Application { get; internal set; }
        public Frame Frame { get; internal set; }

        public void RegisterActions(params ActionBase[] actions)
        {
            foreach (ActionBase action in actions)
            {
                action.Controller = this;
                Actions.Add(action);
            }
        }

        public void RegisterActions(IContainer container)
        {
            RegisterActions(container.Components.OfType<ActionBase>().ToArray());
        }

        protected internal virtual void OnActivated() { }
    }

    public class ViewController : Controller
    {
        public string TargetViewId { get; set; }
        public ViewType TargetViewType { get; set; }
        public Type TypeOfView { get; set; }
        public Type TargetObjectType { get; set; }
        public View View { get { return Frame?.View; } }
        public IObjectSpace ObjectSpace { get { return View?.ObjectSpace; } }

        internal bool Fits(View view)
        {
            // TargetViewId must equal the view's Id exactly here; XAF also accepts several IDs in
            // it, separated by semicolons.
            return (string.IsNullOrEmpty(TargetViewId) || TargetViewId == view.Id)
                && (TargetViewType == ViewType.Any || TargetViewType.ToString() == view.GetType().Name)
                && (TypeOfView == null || TypeOfView.IsInstanceOfType(view))
                && (TargetObjectType == null || TargetObjectType.IsAssignableFrom(view.ObjectTypeInfo.Type));
        }
    }
}

namespace DevExpress.ExpressApp.Editors
{
    public enum ViewEditMode { View, Edit }
}

namespace DevExpress.ExpressApp.Templates
{
    public enum ActionItemPaintStyle { Default, Caption, Image, CaptionAndImage }
}

namespace DevExpress.ExpressApp.Actions
{
    public enum SelectionDependencyType { Independent, RequireSingleObject, RequireMultipleObjects }

    public class ActionBase : Component
    {
        /// <summary>Joins a non-null container.</summary>
        public ActionBase(IContainer container) { container?.Add(this); }

        public Controller Controller { get; internal set; }
        public string Id { get; set; }
        public string Caption { get; set; }
        public string Category { get; set; }
        public string ImageName { get; set; }
        public string ToolTip { get; set; }
        public string ConfirmationMessage { get; set; }
        public string Shortcut { get; set; }
        public object Tag { get; set; }
        /// <summary>
        /// These are only stored: nothing here checks TargetObjectsCriteria, TargetViewId,
        /// TypeOfView or SelectionDependencyType, which XAF uses to deactivate or disable the
        /// action for views and selections that do not fit.
        /// </summary>
        public string TargetObjectsCriteria { get; set; }
        public string TargetViewId { get; set; }
        public Type TypeOfView { get; set; }
        public SelectionDependencyType SelectionDependencyType { get; set; }
        public DevExpress.ExpressApp.Templates.ActionItemPaintStyle PaintStyle { get; set; }
        public BoolList Active { get; } = new BoolList();
    }

    public class SimpleActionExecuteEventArgs : EventArgs
    {
        public SimpleActionExecuteEventArgs(object currentObject, IList selectedObjects)
        {
            CurrentObject = currentObject;
            SelectedObjects = selectedObjects;
        }
        public object CurrentObject { get; }
        public IList SelectedObjects { get; }
        public ShowViewParameters ShowViewParameters { get; } = new ShowViewParameters();
    }

    public delegate void SimpleActionExecuteEventHandler(object sender, SimpleActionExecuteEventArgs e);

    public class SimpleAction : ActionBase
    {
        public SimpleAction(IContainer container) : base(container) { }

        public event SimpleActionExecuteEventHandler Execute;
        public event SimpleActionExecuteEventHandler Executed;

        /// <summary>
        /// Raises Execute on the controller's view, then Executed, then shows the view the handlers
        /// put in ShowViewParameters.
        /// </summary>
        public void DoExecute()
        {
            View view = Controller.Frame.View;
            SimpleActionExecuteEventArgs args = new SimpleActionExecuteEventArgs(view.CurrentObject, view.SelectedObjects);
            Execute?.Invoke(this, args);
            Executed?.Invoke(this, args);
            if (args.ShowViewParameters.CreatedView != null)
            {
                Controller.Application.ShowViewStrategy.ShowView(args.ShowViewParameters, new ShowViewSource(Controller.Frame, this));
            }
        }
    }
}

namespace DevExpress.ExpressApp.SystemModule
{
    /// <summary>Accepting runs the handlers on the dialog's view, then commits its object space.</summary>
    public class DialogController : ViewController
    {
        public DialogController()
        {
            AcceptAction = new SimpleAction(null) { Id = "DialogOK", Caption = "OK" };
            AcceptAction.Executed += (sender, e) => View.ObjectSpace.CommitChanges();
            RegisterActions(AcceptAction);
        }
        public SimpleAction AcceptAction { get; }
    }
}

namespace DevExpress.ExpressApp.DC
{
    public interface ITypeInfo
    {
        Type Type { get; }
        IEnumerable<IMemberInfo> Members { get; }
        IMemberInfo FindMember(string name);
    }

    public interface IMemberInfo
    {
        string Name { get; }
        Type MemberType { get; }
        object GetValue(object obj);
        void SetValue(object obj, object value);
    }

    class TypeInfo : ITypeInfo
    {
        public TypeInfo(Type type) { Type = type; }
        public Type Type { get; }
        public IEnumerable<IMemberInfo> Members
        {
            get { return Type.GetProperties().Where(p => p.GetIndexParameters().Length == 0).Select(p => new MemberInfo(p)).ToList(); }
        }
        public IMemberInfo FindMember(string name) { return Members.FirstOrDefault(m => m.Name == name); }
    }

    class MemberInfo : IMemberInfo
    {
        readonly System.Reflection.PropertyInfo property;
        public MemberInfo(System.Reflection.PropertyInfo property) { this.property = property; }
        public string Name { get { return property.Name; } }
        public Type MemberType { get { return property.PropertyType; } }
        public object GetValue(object obj) { return property.GetValue(obj); }
        public void SetValue(object obj, object value) { property.SetValue(obj, value); }
    }
}

namespace DevExpress.ExpressApp.Xpo
{
    public class XPObjectSpace : IObjectSpace
    {
        public XPObjectSpace(Session session) { Session = session; }
        public Session Session { get; }
        public T CreateObject<T>() { return (T)CreateObject(typeof(T)); }
        public object CreateObject(Type type) { return Activator.CreateInstance(type, Session); }
        public T GetObjectByKey<T>(object key) { return Session.GetObjectByKey<T>(key); }
        public T FindObject<T>(CriteriaOperator criteria) { return new XPCollection<T>(Session, criteria).FirstOrDefault(); }

        /// <summary>Objects live in the shared store from their creation, so there is nothing to write.</summary>
        public void CommitChanges() { }
        /// <summary>
        /// Does nothing here, where XAF's Refresh reloads the object space's objects from the
        /// database.
        /// </summary>
        public void Refresh() { }
        /// <summary>The store belongs to the application, so there is nothing to release.</summary>
        public void Dispose() { }
    }
}

namespace DevExpress.XtraEditors
{
    public static class XtraMessageBox
    {
        /// <summary>Every text shown, oldest first.</summary>
        public static readonly List<string> Shown = new List<string>();

        /// <summary>
        /// Writes to the console, records the text and returns nothing; XtraEditors'
        /// XtraMessageBox.Show opens a modal dialog and returns the DialogResult of the button
        /// pressed.
        /// </summary>
        public static void Show(string text, string caption)
        {
            Console.WriteLine(caption + ": " + text);
            Shown.Add(text);
        }
    }
}
