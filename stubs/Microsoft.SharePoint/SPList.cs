// Stands in for SharePoint: in-memory lists, their root folders and items.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// Lists of a web by id; an unknown id throws.
    /// </summary>
    public class SPListCollection : Dictionary<Guid, SPList>
    {
        private readonly SPWeb _web;

        internal SPListCollection(SPWeb web)
        {
            _web = web;
        }

        /// <summary>
        /// Gets a list by its id; throws when there is none.
        /// </summary>
        public SPList GetList(Guid listId, bool fetchMetadata)
        {
            // fetchMetadata is ignored in this stub; SharePoint uses it to choose whether the
            // list's metadata is loaded.
            return this[listId];
        }

        /// <summary>
        /// Creates a list with the given id and title (the host's part).
        /// </summary>
        public SPList Add(Guid listId, string title)
        {
            var list = new SPList(_web, listId, title);
            Add(listId, list);
            return list;
        }
    }

    /// <summary>
    /// A list with its root folder, items and custom actions.
    /// </summary>
    public class SPList
    {
        private readonly List<SPListItem> _items = new List<SPListItem>();

        internal SPList(SPWeb web, Guid id, string title)
        {
            ParentWeb = web;
            ID = id;
            Title = title;
        }

        /// <summary>
        /// List identifier
        /// </summary>
        public Guid ID { get; }

        /// <summary>
        /// List title
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// Web the list belongs to
        /// </summary>
        public SPWeb ParentWeb { get; }

        /// <summary>
        /// Root folder holding the list's property bag
        /// </summary>
        public SPFolder RootFolder { get; } = new SPFolder();

        /// <summary>
        /// Custom actions of the list
        /// </summary>
        public SPUserCustomActionCollection UserCustomActions { get; } = new SPUserCustomActionCollection();

        /// <summary>
        /// Adds an item with the next id.
        /// </summary>
        public SPListItem AddItem()
        {
            // The item gets its id at once in this stub; SharePoint gives a new item id 0 until it
            // is saved.
            var item = new SPListItem(this, _items.Count + 1);
            _items.Add(item);
            return item;
        }

        /// <summary>
        /// Gets an item by its id; throws when there is none.
        /// </summary>
        public SPListItem GetItemById(int id)
        {
            return _items.Find(item => item.ID == id) ?? throw new ArgumentException("Item does not exist: " + id);
        }

        /// <summary>
        /// Nothing to save in memory.
        /// </summary>
        public void Update()
        {
        }
    }

    /// <summary>
    /// A folder with its property bag.
    /// </summary>
    public class SPFolder
    {
        /// <summary>
        /// The folder's property bag
        /// </summary>
        public Hashtable Properties { get; } = new Hashtable();

        /// <summary>
        /// Gets a property value, or null.
        /// </summary>
        public object GetProperty(object key)
        {
            return Properties[key];
        }

        /// <summary>
        /// Nothing to save in memory.
        /// </summary>
        public void Update()
        {
        }
    }

    /// <summary>
    /// An item identified by its id.
    /// </summary>
    public abstract class SPItem
    {
        /// <summary>
        /// Item identifier
        /// </summary>
        public int ID { get; protected set; }
    }

    /// <summary>
    /// A list item with its property bag.
    /// </summary>
    public class SPListItem : SPItem
    {
        internal SPListItem(SPList list, int id)
        {
            ParentList = list;
            ID = id;
        }

        /// <summary>
        /// List the item belongs to
        /// </summary>
        public SPList ParentList { get; }

        /// <summary>
        /// The item's property bag
        /// </summary>
        public Hashtable Properties { get; } = new Hashtable();
    }
}
