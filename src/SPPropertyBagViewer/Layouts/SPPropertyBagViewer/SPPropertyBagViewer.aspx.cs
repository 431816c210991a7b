/*
 * Shows the property bag of the current site, of one list or of one list item in a grid, choosing
 * the target from which of the ListId and ItemId query-string values are present. Page_Load stores
 * those values in the private fields, derives the target kind, runs Preparation to set the title
 * suffix, back link and list settings panel, and then binds the properties. For a list, the
 * settings panel can add an item menu entry that opens this page for one item. That choice and the
 * chosen role names are saved as two properties on the list's root folder, and the roles are
 * merged into the entry's required rights.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using SPPropertyBagViewer.Helpers;

namespace SPPropertyBagViewer.Layouts.SPPropertyBagViewer
{
    /// <summary>
    /// Contains Web, List, ListItem propertybag viewer logic. 
    /// </summary>
    public partial class SPPropertyBagViewer : LayoutsPageBase
    {

        #region Enum
        /// <summary>
        /// The kind of object whose bag is shown; GetPbItemType picks it only from whether the
        /// query-string values are present.
        /// </summary>
        private enum PropertyBagItemType
        {
            Web = 0,
            List = 1,
            Item = 2
        }

        #endregion
        #region Constants

        private const string ListIdParamName = "ListId";
        private const string ItemIdParamName = "ItemId";
        /// <summary>
        /// Root-folder property keys. The first holds the flag as bool.ToString() and the second
        /// holds comma-joined role names; GetEnableForListItems and GetPermissionsForListItems read
        /// back exactly these formats.
        /// </summary>
        private const string EnablePbvForItemsKey = "SPPropertiBagViewer_EnablePbvForListItems";
        private const string EnablePbvForItemsPermissionsKey = "SPPropertiBagViewer_EnalblePbvForItemsPermissions";
        /// <summary>
        /// Also serves as the menu entry's identity: CustomActionHelper strips its spaces to form
        /// the Name that DeleteEcbCustomAction matches, so changing it leaves entries added under
        /// the old title in place.
        /// </summary>
        private const string MenuTitle = "Propery Bag Viwer";
        /// <summary>
        /// Url given to the item menu entry; the braced tokens are not filled here, so this page
        /// later receives both ListId and ItemId and shows an item bag.
        /// </summary>
        private const string UrlToViewPage = @"javascript:window.open('{SiteUrl}/_layouts/SPPropertyBagViewer/SPPropertyBagViewer.aspx?ListId={ListId}&amp;ItemId={ItemId}','_blank');";

        #endregion

        #region Private fields

        /// <summary>
        /// Raw query-string values, an empty string when absent; they are parsed to Guid or int
        /// only where used, so malformed values surface as exceptions shown through ShowMessage.
        /// </summary>
        private string _listId;
        private string _itemId;
        private PropertyBagItemType _pbItemType;

        #endregion

        #region Public field
        /// <summary>
        /// Set on every request, postbacks included, from the target kind.
        /// </summary>
        public string PageTitleSufix;
        #endregion
        #region Lifcycle event

        protected void Page_Load(object sender, EventArgs e)
        {
            if (SPContext.Current == null)
            {
                ShowMessage("SPContext is undefined");
                return;
            }
            try
            {
                // Order matters: _pbItemType must be set before Preparation and BindPBInfo,
                // because both switch on it.
                _listId = GetParamFromUrlByName(ListIdParamName);
                _itemId = GetParamFromUrlByName(ItemIdParamName);
                _pbItemType = GetPbItemType(_listId, _itemId);

                Preparation();

                BindPBInfo();
            }
            catch (Exception ex)
            {
                ShowMessage(ex.ToString());
            }

        }
        #endregion

        #region Methods
        private void Preparation()
        {
            PageTitleSufix = GetTitleSufix(_pbItemType);
            // Runs before the postback guard, so a postback with the box unchecked carries no
            // selected roles into the click handler.
            if (!cbxEnableViewForItems.Checked)
                lbPermissions.ClearSelection();
            // The code below runs on first load only; on postback the listbox keeps its items, so
            // roles are not added twice.
            if (IsPostBack) return;
            string linkTitle;
            btnReturn.PostBackUrl = GetBackLink(_listId, _itemId, out linkTitle);
            btnReturn.Text = linkTitle;

            listPBConfig.Visible = DisplayListPbConfiguration(_pbItemType);
            if (!string.IsNullOrEmpty(_listId))
                cbxEnableViewForItems.Checked = GetEnableForListItems(_listId);

            // Null when no list is given or nothing is saved, and the null check then leaves every
            // role unselected; a saved "Read,Contribute" selects just those two entries.
            List<string> roles = GetPermissionsForListItems(_listId);
            foreach (SPRoleDefinition role in SPContext.Current.Web.RoleDefinitions)
            {
                var listItem = new ListItem
                {
                    Text = role.Name,
                    Value = role.Name,
                    Selected = roles != null && roles.Contains(role.Name)
                };
                lbPermissions.Items.Add(listItem);
            }
        }
        /// <summary>
        /// With the box checked and no role selected, unchecks it and returns without saving or
        /// rebinding; otherwise saves the setting and rebinds the grid.
        /// </summary>
        protected void btnApplyListSettings_OnClick(object sender, EventArgs e)
        {
            if (cbxEnableViewForItems.Checked)
            {

                List<string> checkedListItem = lbPermissions.Items.Cast<ListItem>().Where(item => item.Selected).Select(x => x.Value).ToList();
                if (!checkedListItem.Any())
                {
                    cbxEnableViewForItems.Checked = false;
                    return;
                }
                SetEnableForListItems(cbxEnableViewForItems.Checked, checkedListItem);
            }
            else
            {
                SetEnableForListItems(cbxEnableViewForItems.Checked, null);
            }
            BindPBInfo();
        }

        private void BindPBInfo()
        {
            var pbValues = GetObjectPropertiesBagByType(_pbItemType, _listId, _itemId);
            // An empty or missing bag goes to ShowMessage instead of binding an empty grid.
            if (pbValues == null||pbValues.Count<=0)
            {
                ShowMessage("No properties");
                return;
            }
            gvPropertyBagDatails.DataSource = PrepareDataSource(pbValues);
            gvPropertyBagDatails.DataBind();
        }
        /// <summary>
        /// Both values present gives Item and ListId alone gives List; ItemId without ListId falls
        /// through to Web.
        /// </summary>
        private PropertyBagItemType GetPbItemType(string listId, string itemId)
        {
            if (!string.IsNullOrEmpty(listId) && !string.IsNullOrEmpty(itemId))
            {
                
                return PropertyBagItemType.Item;
            }
            if (!string.IsNullOrEmpty(listId) && string.IsNullOrEmpty(itemId))
            {
                return PropertyBagItemType.List;
            }
            return PropertyBagItemType.Web;
        }
        private string GetTitleSufix(PropertyBagItemType type)
        {
            switch (type)
            {
                case PropertyBagItemType.Item:
                    // new Guid throws FormatException on a malformed ListId, which Page_Load
                    // catches.
                    return "List: " + GetListTitle(new Guid(_listId)) + " > Item ID: " + _itemId;
                case PropertyBagItemType.List:
                    return "List: " + GetListTitle(new Guid(_listId));
                default:
                    return "Site: " + SPContext.Current.Web.Title;
            }
        }

        /// <summary>
        /// On failure, shows the error and returns an empty title so the suffix can still be built.
        /// </summary>
        private string GetListTitle(Guid listId)
        {
            try
            {
                return SPContext.Current.Web.Lists.GetList(listId, false).Title;
            }
            catch (Exception ex)
            {
                ShowMessage(ex.ToString());
            }
            return string.Empty;
        }

        private Hashtable GetObjectPropertiesBagByType(PropertyBagItemType propertyBagItemType, string listId, string itemId)
        {
            switch (propertyBagItemType)
            {
                case PropertyBagItemType.Web:
                    return PropertyBagHelper.GetPropertiesForWeb(SPContext.Current.Web);
                case PropertyBagItemType.List:
                    return PropertyBagHelper.GetPropertiesForList(SPContext.Current.Web,new Guid(listId));
                case PropertyBagItemType.Item:
                    return PropertyBagHelper.GetPropertiesForItem(SPContext.Current.Web, new Guid(listId), Convert.ToInt32(itemId));
                default:
                    return null;
            }

        }
        private string GetParamFromUrlByName(string paramName)
        {
            return (Page.Request.QueryString[paramName] ?? string.Empty);
        }

        /// <summary>
        /// Projects each entry into a Key/value pair of strings; ToList builds the list before it
        /// is bound.
        /// </summary>
        private object PrepareDataSource(Hashtable hashtable)
        {

            return hashtable.Cast<DictionaryEntry>().Select(x => new
                              {
                                  Key = x.Key.ToString(),
                                  value = x.Value.ToString()
                              }).ToList();
            
        }
        /// <summary>
        /// Item pages are opened in a new window by the menu entry, so their button closes that
        /// window; list and site pages link to the settings pages under _layouts/15.
        /// </summary>
        private string GetBackLink(string listId, string itemId, out string linkTitle)
        {

            if (!string.IsNullOrEmpty(itemId))
            {
                linkTitle = "Close";
                return "javascript:window.close();";
            }
            if (!string.IsNullOrEmpty(listId))
            {
                linkTitle = "Go to list settings";
                return SPUrlUtility.CombineUrl(SPContext.Current.Web.Url, "/_layouts/15/listedit.aspx?List=" + listId);
            }

            linkTitle = "Go to site settings";
            return SPUrlUtility.CombineUrl(SPContext.Current.Web.Url, "/_layouts/15/settings.aspx");
        }
        /// <summary>
        /// Hides the whole main panel, so any message, "No properties" included, replaces the grid
        /// and the settings panel.
        /// </summary>
        private void ShowMessage(string errorMessage)
        {
            MainInfo.Visible = false;
            ErrorMessage.Visible = true;
            ErrorMessageText.Text = errorMessage;
        }
        private bool DisplayListPbConfiguration(PropertyBagItemType type)
        {
            return type == PropertyBagItemType.List;
        }

        private bool GetEnableForListItems(string listId)
        {
            if (string.IsNullOrEmpty(listId)) return false;
            bool result = false;
            SPWeb selectedWeb = SPContext.Current.Web;
            try
            {

                SPList list = selectedWeb.Lists.GetList(new Guid(listId), true);
                var propValue = PropertyBagHelper.GetPropertyValue(list, EnablePbvForItemsKey);
                // Any stored value other than "False" counts as enabled: "True" gives true, while
                // a missing key gives an empty string and so false.
                result = !string.IsNullOrEmpty(propValue) && propValue != false.ToString();
            }
            catch (Exception ex)
            {
                ShowMessage(ex.ToString());
            }
            return result;
        }
        private List<string> GetPermissionsForListItems(string listId)
        {
            // Returning null, not an empty list, is what Preparation checks before selecting
            // roles.
            if (string.IsNullOrEmpty(listId)) return null;
            List<string> result = new List<string>();
            SPWeb selectedWeb = SPContext.Current.Web;
            try
            {

                SPList list = selectedWeb.Lists.GetList(new Guid(listId), true);
                var propValue = PropertyBagHelper.GetPropertyValue(list, EnablePbvForItemsPermissionsKey);
                if(string.IsNullOrEmpty(propValue))
                    return null;
                // RemoveEmptyEntries drops blank parts: "Read,,Contribute" yields Read and
                // Contribute.
                string[] strRoles = propValue.Split(new [] {','}, StringSplitOptions.RemoveEmptyEntries);
                result.AddRange(strRoles);
            }
            catch (Exception ex)
            {
                ShowMessage(ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Writes the menu entry first, then both properties; disabling stores "False" and an empty
        /// role list.
        /// </summary>
        private void SetEnableForListItems(bool enable,List<string> permissions)
        {
            if (string.IsNullOrEmpty(_listId)) return;
            SPWeb selectedWeb = SPContext.Current.Web;
            try
            {

                SPList list = selectedWeb.Lists.GetList(new Guid(_listId), true);
                if (enable)
                {
                    // Deletes any existing entry before adding, so applying again with other roles
                    // replaces the entry instead of adding a second one.
                    list.DeleteEcbCustomAction(MenuTitle);
                    SPBasePermissions right = GetResultSPBasePermissions(permissions);
                    list.AddEcbCutomAction(MenuTitle, UrlToViewPage, right);
                }
                else
                {
                    list.DeleteEcbCustomAction(MenuTitle);
                }

                PropertyBagHelper.SetPropertyValue(list, EnablePbvForItemsKey,enable.ToString());
                PropertyBagHelper.SetPropertyValue(list, EnablePbvForItemsPermissionsKey, enable?string.Join(",", permissions):"");
            }
            catch (Exception ex)
            {
                ShowMessage(ex.ToString());
            }
        }

        /// <summary>
        /// Looks up each name among the web's role definitions and ORs their permission masks, so
        /// the menu entry requires the union of the chosen roles' rights; for example, a role with
        /// EditListItems and one with ViewListItems give both flags. First throws
        /// InvalidOperationException when a name matches no definition, and SetEnableForListItems
        /// catches it.
        /// </summary>
        private SPBasePermissions GetResultSPBasePermissions(List<string> roleNames)
        {
            List<SPRoleDefinition> roles = new List<SPRoleDefinition>();
            List<SPRoleDefinition> roleDefinitions = SPContext.Current.Web.RoleDefinitions
                .Cast<SPRoleDefinition>().ToList();
            foreach (var roleName in roleNames)
            {
                roles.Add(roleDefinitions.First(x=>x.Name==roleName));
            }
            SPBasePermissions result = roles[0].BasePermissions;
            for (int i = 1; i < roles.Count; i++)
                result |= roles[i].BasePermissions;
            return result;
        }

        #endregion

    }
}
