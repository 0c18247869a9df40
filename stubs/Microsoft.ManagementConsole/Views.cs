// Stand-in for MMC's Microsoft.ManagementConsole (MMC is not on this machine): the views a scope
// node shows in the result pane (a form hosting a WinForms control, or a list of result nodes),
// their descriptions, and the selection data of a view.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Microsoft.ManagementConsole.Advanced;

namespace Microsoft.ManagementConsole
{
    /// <summary>Says which view class a scope node shows; Tag is handed to the view.</summary>
    public abstract class ViewDescription
    {
        public string DisplayName { get; set; }
        public Type ViewType { get; set; }
        public object Tag { get; set; }
    }

    /// <summary>A form view and the WinForms control it hosts.</summary>
    public class FormViewDescription : ViewDescription
    {
        public Type ControlType { get; set; }
    }

    /// <summary>A list view.</summary>
    public class MmcListViewDescription : ViewDescription
    {
        public MmcListViewOptions Options { get; set; }
    }

    public class ViewDescriptionCollection : Collection<ViewDescription>
    {
        /// <summary>Index of the view shown when the node is selected.</summary>
        public int DefaultIndex { get; set; }
    }

    /// <summary>
    /// List view options. Both names of the scope-node option are used by the callers; the
    /// stand-in treats them alike and shows no scope nodes in any list anyway.
    /// </summary>
    [Flags]
    public enum MmcListViewOptions
    {
        None = 0,
        ExcludeScopeNodesInResultList = 1,
        ExcludeScopeNodes = 1
    }

    public enum MmcListViewMode
    {
        Report
    }

    /// <summary>A view in the result pane, created by the console for a scope node's view description.</summary>
    public abstract class View
    {
        protected View()
        {
            SelectionData = new SelectionData(this);
        }

        public ScopeNode ScopeNode { get; private set; }

        public SnapIn SnapIn => ScopeNode?.SnapIn;

        /// <summary>The Tag of the view description the view was created for.</summary>
        public object ViewDescriptionTag { get; private set; }

        public ActionsPaneItemCollection ActionsPaneItems { get; } = new ActionsPaneItemCollection();

        public SelectionData SelectionData { get; }

        /// <summary>Asks the console to select another scope node (recorded on the snap-in).</summary>
        public void SelectScopeNode(ScopeNode node)
        {
            if (SnapIn != null)
                SnapIn.HostSelectedScopeNode = node;
        }

        protected internal virtual void OnInitialize(AsyncStatus status)
        {
        }

        protected internal virtual void OnShow()
        {
        }

        protected internal virtual void OnAction(Action action, AsyncStatus status)
        {
        }

        protected internal virtual void OnSelectionAction(Action action, AsyncStatus status)
        {
        }

        protected internal virtual void OnDelete(SyncStatus status)
        {
        }

        protected internal virtual void OnAddPropertyPages(PropertyPageCollection propertyPageCollection)
        {
        }

        internal virtual void Attach(ScopeNode scopeNode, ViewDescription description)
        {
            ScopeNode = scopeNode;
            ViewDescriptionTag = description.Tag;
        }

        /// <summary>Host: creates the view a description names for a scope node, then initializes and shows it.</summary>
        public static View HostCreate(ScopeNode scopeNode, ViewDescription description)
        {
            var view = (View)Activator.CreateInstance(description.ViewType, true);
            view.Attach(scopeNode, description);
            view.OnInitialize(new AsyncStatus());
            view.OnShow();
            return view;
        }

        /// <summary>Host: the user chose one of the view's actions.</summary>
        public AsyncStatus HostAction(Action action)
        {
            var status = new AsyncStatus();
            OnAction(action, status);
            return status;
        }

        /// <summary>Host: the user chose one of the selection's actions (or a verb, passed as an action).</summary>
        public AsyncStatus HostSelectionAction(Action action)
        {
            var status = new AsyncStatus();
            OnSelectionAction(action, status);
            return status;
        }

        /// <summary>Host: the user chose Delete on the selection.</summary>
        public void HostDelete()
        {
            OnDelete(new SyncStatus());
        }
    }

    /// <summary>A view hosting a WinForms control, created from the description's ControlType.</summary>
    public class FormView : View
    {
        public Control Control { get; private set; }

        internal override void Attach(ScopeNode scopeNode, ViewDescription description)
        {
            base.Attach(scopeNode, description);
            var controlType = (description as FormViewDescription)?.ControlType;
            if (controlType != null)
                Control = (Control)Activator.CreateInstance(controlType, true);
        }
    }

    /// <summary>A list of result nodes in columns; the first column shows DisplayName.</summary>
    public class MmcListView : View
    {
        private readonly List<ResultNode> _selected = new List<ResultNode>();

        public MmcListView()
        {
            ResultNodes = new ResultNodeCollection(this);
            SelectedNodes = new ReadOnlyCollection<ResultNode>(_selected);
            Columns.Add(new MmcListViewColumn("Name"));
        }

        public MmcListViewColumnCollection Columns { get; } = new MmcListViewColumnCollection();

        public MmcListViewMode Mode { get; set; } = MmcListViewMode.Report;

        public ResultNodeCollection ResultNodes { get; }

        public ReadOnlyCollection<ResultNode> SelectedNodes { get; }

        protected internal virtual void OnSelectionChanged(SyncStatus status)
        {
        }

        /// <summary>Host: the user selected these nodes (none clears the selection).</summary>
        public void HostSelect(params ResultNode[] nodes)
        {
            _selected.Clear();
            _selected.AddRange(nodes);
            OnSelectionChanged(new SyncStatus());
        }

        internal void ChangeSelection(ResultNode node, bool selected)
        {
            if (selected)
                HostSelect(node);
            else if (_selected.Remove(node))
                OnSelectionChanged(new SyncStatus());
        }
    }

    public class MmcListViewColumn
    {
        public MmcListViewColumn(string title) : this(title, -1)
        {
        }

        public MmcListViewColumn(string title, int width)
        {
            Title = title;
            Width = width;
        }

        public string Title { get; set; }

        /// <summary>Width in pixels; -1 for the console's default.</summary>
        public int Width { get; private set; }

        public void SetWidth(int width)
        {
            Width = width;
        }
    }

    public class MmcListViewColumnCollection : Collection<MmcListViewColumn>
    {
    }

    /// <summary>What a view tells the console about its current selection: the object, its verbs and actions.</summary>
    public sealed class SelectionData
    {
        private readonly View _view;

        internal SelectionData(View view)
        {
            _view = view;
        }

        public object SelectionObject { get; private set; }

        public bool MultiSelection { get; private set; }

        public StandardVerbs EnabledStandardVerbs { get; set; }

        public ActionsPaneItemCollection ActionsPaneItems { get; } = new ActionsPaneItemCollection();

        /// <summary>The property sheet last opened for the selection (host side).</summary>
        public PropertySheet HostPropertySheet { get; private set; }

        /// <summary>Forgets the selected object; verbs and actions stay as they are.</summary>
        public void Clear()
        {
            SelectionObject = null;
            MultiSelection = false;
        }

        public void Update(object selectionObject, bool multiSelection)
        {
            Update(selectionObject, multiSelection, null, null);
        }

        public void Update(object selectionObject, bool multiSelection, Guid[] sharedDataFormatsRequested, WritableSharedData sharedData)
        {
            SelectionObject = selectionObject;
            MultiSelection = multiSelection;
        }

        /// <summary>
        /// Opens a property sheet for the selection: the view adds its pages, then each page is
        /// initialized and the first one activated. The host finds it in HostPropertySheet.
        /// </summary>
        public void ShowPropertySheet(string title)
        {
            var sheet = new PropertySheet(title, _view.SnapIn);
            _view.OnAddPropertyPages(sheet.Pages);
            HostPropertySheet = sheet;
            sheet.HostOpen();
        }
    }
}

namespace Microsoft.ManagementConsole.Advanced
{
    /// <summary>Data a selection shares with other snap-ins; nothing shares it here.</summary>
    public class WritableSharedData
    {
    }
}
