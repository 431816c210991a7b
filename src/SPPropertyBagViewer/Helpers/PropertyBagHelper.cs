using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.SharePoint;


namespace SPPropertyBagViewer.Helpers
{
    /// <summary>
    /// Contains methods for PropertyBag edition
    /// </summary>
    internal static class PropertyBagHelper
    {
        /// <summary>
        /// Get all properties in hashtable format for selected web
        /// </summary>
        /// <param name="web">Selected web to get properties</param>
        public static Hashtable GetPropertiesForWeb(SPWeb web)
        {
            return web.AllProperties;
        }
        /// <summary>
        /// Get all properties in hashtable format for selected list
        /// </summary>
        /// <param name="web">Selected web where is list located</param>
        /// <param name="listGuid">List unique identifier</param>
        public static Hashtable GetPropertiesForList(SPWeb web, Guid listGuid)
        {
            SPList list = web.Lists.GetList(listGuid, true);
            // List-level properties live on the list's root folder. SetPropertyValue and
            // GetPropertyValue read and write that same folder bag.
            return list.RootFolder.Properties;
        }
        /// <summary>
        /// Gets all properties in hashtable format for selected item
        /// </summary>
        /// <param name="web">Selected web where is item located</param>
        /// <param name="listGuid">List with item unique identifier</param>
        /// <param name="itemId">Item identifier</param>
        public static Hashtable GetPropertiesForItem(SPWeb web, Guid listGuid, int itemId)
        {
            SPList list = web.Lists.GetList(listGuid, true);
            SPListItem item = list.GetItemById(itemId);
            return item.Properties;
        }
        /// <summary>
        /// Updates web property. At this moment not in use.
        /// Makes property if not exists and update existed. (Only for Web level properties)
        /// </summary>
        /// <param name="spWeb">Web</param>
        /// <param name="property">Property key/value</param>
        public static void UpdateWebPropertyByKey(SPWeb spWeb, KeyValuePair<string, string> property)
        {
            RunAsHelper.RunAsElevated(spWeb, currentWeb =>
            {
                if (!currentWeb.AllProperties.ContainsKey(property.Key))
                {
                    currentWeb.Properties.Add(property.Key, property.Value);
                }
                else
                {
                    currentWeb.AllProperties[property.Key] = property.Value;
                }
            });
        }
        /// <summary>
        /// Sets folder property (aka list property)
        /// </summary>
        /// <param name="spList">Selected list</param>
        /// <param name="key">Property key</param>
        /// <param name="value">Property value</param>
        public static void SetPropertyValue(this SPList spList,string key, string value)
        {
            // A null or empty key does nothing; GetPropertyValue returns an empty string for the
            // same keys.
            if (string.IsNullOrEmpty(key)) return;
            RunAsHelper.RunAsElevated(spList, (list) =>
            {
                SPFolder spFolder = list.RootFolder;
                
                // Hashtable.Add throws on a duplicate key, so existing keys go through the indexer
                // instead.
                if (!spFolder.Properties.ContainsKey(key))
                {
                    spFolder.Properties.Add(key, value);
                }
                else
                {
                    spFolder.Properties[key] = value;
                }
                // Without this Update the change stays only on the in-memory folder object.
                spFolder.Update();
            });
        }

        /// <summary>
        /// Gets folder property value (aka list property)
        /// </summary>
        /// <param name="spList">Selected list</param>
        /// <param name="key">Property key</param>
        /// <returns>Property value</returns>
        public static string GetPropertyValue(this SPList spList,string key)
        {
            // A missing key and an empty key both give string.Empty. A caller cannot tell a stored
            // empty value from an absent one.
            if (string.IsNullOrEmpty(key)) return string.Empty;
            string result = string.Empty;

            // The value is captured into result because the delegate passed to RunAsElevated
            // cannot return anything.
            RunAsHelper.RunAsElevated(spList, list =>
            {
                SPFolder spFolder = list.RootFolder;
                if (spFolder.Properties.ContainsKey(key))
                    result = spFolder.GetProperty(key).ToString();
            });
            return result;
        }

        /// <summary>
        /// Removes property if not exists
        /// At this moment not in use.
        /// </summary>
        /// <param name="spWeb">Web</param>
        /// <param name="property">Property key/value</param>
        public static void DeleteProperty(SPWeb spWeb, KeyValuePair<string, string> property)
        {
            RunAsHelper.RunAsElevated(spWeb, currentWeb =>
            {
                if (!currentWeb.AllProperties.ContainsKey(property.Key))
                {
                    currentWeb.Properties.Remove(property.Key);
                }
            });
        }
    }
}
