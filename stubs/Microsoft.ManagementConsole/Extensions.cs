// Stand-in for MMC's Microsoft.ManagementConsole (MMC is not on this machine): property sheet
// extensions of another snap-in's nodes (for example ADUC's user objects) and the data the
// extended snap-in shares with them. A host hands the extension the shared data (HostSetData)
// and a sheet to fill (HostAddPropertyPages), as the console does.
using System;
using System.Collections.Generic;

namespace Microsoft.ManagementConsole
{
    /// <summary>The node type (a GUID) of another snap-in that the extension extends.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ExtendsNodeTypeAttribute : Attribute
    {
        public ExtendsNodeTypeAttribute(string nodeType)
        {
            NodeType = new Guid(nodeType);
        }

        public Guid NodeType { get; }
    }

    /// <summary>Adds pages to the property sheet of a node of the extended snap-in.</summary>
    public abstract class PropertySheetExtension
    {
        public SharedData SharedData { get; } = new SharedData();

        protected virtual void OnAddPropertyPages(PropertyPageCollection propertyPageCollection)
        {
        }

        /// <summary>Host: the sheet of the selected node opens; the extension adds its pages.</summary>
        public void HostAddPropertyPages(PropertySheet sheet)
        {
            OnAddPropertyPages(sheet.Pages);
        }
    }

    /// <summary>The clipboard formats the extension asked the extended snap-in for.</summary>
    public sealed class SharedData
    {
        private readonly Dictionary<string, SharedDataItem> _items = new Dictionary<string, SharedDataItem>();

        public void Add(SharedDataItem item)
        {
            _items[item.ClipboardFormatId] = item;
        }

        /// <summary>Null when the format was not added.</summary>
        public SharedDataItem GetItem(string clipboardFormatId)
        {
            SharedDataItem item;
            return _items.TryGetValue(clipboardFormatId, out item) ? item : null;
        }

        /// <summary>Host: the extended snap-in's data for a format; formats not added are not handed over.</summary>
        public void HostSetData(string clipboardFormatId, byte[] data)
        {
            GetItem(clipboardFormatId)?.SetData(data);
        }
    }

    /// <summary>One clipboard format and its data.</summary>
    public class SharedDataItem
    {
        private byte[] _data;

        public SharedDataItem(string clipboardFormatId)
        {
            ClipboardFormatId = clipboardFormatId;
        }

        public string ClipboardFormatId { get; }

        public byte[] GetData()
        {
            return _data;
        }

        public void SetData(byte[] data)
        {
            _data = data;
        }
    }
}
