/*
 * Describes one context-menu entry: its label, shortcut key, description text, action name and
 * whether it needs write access, together with one callback that the entry runs. Each SetAction or
 * SetReturnAction overload stores its delegate in the single _action field and records its shape
 * in _type. Execute then casts the delegate back according to that kind. Because the overloads
 * share one field, only the last call made is kept. OrderByName and NewSelectedItem are plain
 * settable values stored for callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ZalvaRel.Configuration
{
    public partial class ContextMenuDescriptor
    {
        private ActionKind _type;
        /// <summary>
        /// Holds one delegate whose concrete type must match _type, because Execute and
        /// GetReturnAction cast it by that kind.
        /// </summary>
        private Delegate _action;
        private readonly string _name;
        private readonly Keys _shortcut;
        private readonly string _translation;
        private readonly bool _needWriteAccess;
        private bool _orderByName;
        private int? _newSelectedItem;

        internal ContextMenuDescriptor(string name, Keys shortcut, string action, string translation, bool needWriteAccess)
        {
            _name = name;
            _shortcut = shortcut;
            ActionName = action;
            _translation = translation;
            _needWriteAccess = needWriteAccess;
        }

        public string ActionName { get; }
        public bool NeedWriteAccess => _needWriteAccess;

        internal string GetLabel() => _name;

        internal Keys GetShortcut() => _shortcut;

        internal string GetDescription() => _translation;

        public void SetAction(Action<ICollection<int>> action)
        {
            // A null delegate records the Empty kind, so Execute returns null without invoking
            // anything.
            _type = action != null ? ActionKind.Ids : ActionKind.Empty;
            _action = action;
        }

        public void SetAction(Action<int> action)
        {
            _type = action != null ? ActionKind.Id : ActionKind.Empty;
            _action = action;
        }

        public void SetAction(Action action)
        {
            _type = action != null ? ActionKind.NoParameter : ActionKind.Empty;
            _action = action;
        }

        public void SetReturnAction(Func<ToolStripItem> action)
        {
            _type = action != null ? ActionKind.Return : ActionKind.Empty;
            _action = action;
        }

        /// <summary>
        /// Returns null unless the most recent setter was SetReturnAction with a non-null function.
        /// </summary>
        internal Func<ToolStripItem> GetReturnAction() => _type == ActionKind.Return ? (Func<ToolStripItem>)_action : null;

        /// <summary>
        /// Only the Return kind produces an item. Every other kind runs for its side effect and
        /// returns null.
        /// </summary>
        internal ToolStripItem Execute(ICollection<int> ids)
        {
            switch (_type)
            {
                case ActionKind.Empty: return null;
                case ActionKind.Ids:
                    ((Action<ICollection<int>>)_action)?.Invoke(ids);
                    return null;
                case ActionKind.Id:
                    // The single-id callback receives only the first id, and a null collection
                    // skips the call. For an empty collection, First throws
                    // InvalidOperationException, so for ids {7, 9} the callback gets 7.
                    if (ids != null)
                        ((Action<int>)_action)?.Invoke(ids.First());
                    return null;
                case ActionKind.NoParameter:
                    ((Action)_action)?.Invoke();
                    return null;
                case ActionKind.Return: return ((Func<ToolStripItem>)_action)?.Invoke();

                // Any kind value not listed above also returns null.
                default: return null;
            }
        }

        public bool OrderByName { get => _orderByName; set => _orderByName = value; }

        public int? NewSelectedItem { get => _newSelectedItem; set => _newSelectedItem = value; }
    }

    public partial class ContextMenuDescriptor
    {
        // Action names of the definitions' context menu entries (EvteTix configuration editor, 012).
        public const string SHOW_EXTERNAL_EDITOR = "SHOW_EXTERNAL_EDITOR";
        public const string ADD_NEW_USER = "ADD_NEW_USER";
        public const string SELECT_ALL_DEVICE = "SELECT_ALL_DEVICE";
        public const string DELETE_SELECTED_ITEMS = "DELETE_SELECTED_ITEMS";
        public const string ADD_ITEM_ON_LOCATION = "ADD_ITEM_ON_LOCATION";
        public const string ADD_ITEM = "ADD_ITEM";
        public const string CREATE_CUSTOM_REPORT = "CREATE_CUSTOM_REPORT";
        public const string PRINT_REPORT = "PRINT_REPORT";
        public const string ORDER_BY_ACTION = "ORDER_BY_ACTION";
        public const string FIND_ENTITY = "FIND_ENTITY";
        public const string SINGLE_LP_SEARCH = "SINGLE_LP_SEARCH";
        public const string BATCH_LP_SEARCH = "BATCH_LP_SEARCH";
        public const string BATCH_EDIT = "BATCH_EDIT";
    }
}
