// Stands in for SharePoint: custom actions, permissions and role definitions.
using System;
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// Permissions that a role grants.
    /// </summary>
    [Flags]
    public enum SPBasePermissions
    {
        /// <summary>View items</summary>
        ViewListItems = 1,
        /// <summary>Add items</summary>
        AddListItems = 2,
        /// <summary>Edit items</summary>
        EditListItems = 4,
        /// <summary>Open items</summary>
        OpenItems = 8
    }

    /// <summary>
    /// A named set of permissions.
    /// </summary>
    public class SPRoleDefinition
    {
        /// <summary>
        /// Role name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Permissions of the role
        /// </summary>
        public SPBasePermissions BasePermissions { get; set; }
    }

    /// <summary>
    /// Custom actions of a list.
    /// </summary>
    public class SPUserCustomActionCollection : List<SPUserCustomAction>
    {
        /// <summary>
        /// Adds a new, empty custom action.
        /// </summary>
        public SPUserCustomAction Add()
        {
            var action = new SPUserCustomAction(this);
            Add(action);
            return action;
        }
    }

    /// <summary>
    /// A menu entry that a list shows.
    /// </summary>
    public class SPUserCustomAction
    {
        private readonly SPUserCustomActionCollection _collection;

        internal SPUserCustomAction(SPUserCustomActionCollection collection)
        {
            _collection = collection;
        }

        /// <summary>Action name</summary>
        public string Name { get; set; }

        /// <summary>Action title</summary>
        public string Title { get; set; }

        /// <summary>Where the action shows, e.g. EditControlBlock</summary>
        public string Location { get; set; }

        /// <summary>Url the action opens</summary>
        public string Url { get; set; }

        /// <summary>Order among actions</summary>
        public int Sequence { get; set; }

        /// <summary>Permissions needed to see the action</summary>
        public SPBasePermissions Rights { get; set; }

        /// <summary>
        /// Nothing to save in memory.
        /// </summary>
        public void Update()
        {
        }

        /// <summary>
        /// Removes the action from its list.
        /// </summary>
        public void Delete()
        {
            _collection.Remove(this);
        }
    }
}
