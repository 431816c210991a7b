using Microsoft.SharePoint;

namespace SPPropertyBagViewer.Helpers
{
    /// <summary>
    /// Contains wrappers to simplify using elevated privillegies
    /// </summary>
    public static class RunAsHelper
    {
        #region delegates
        /// <summary>
        /// use "secure" code
        /// </summary>
        public delegate void RunAsElevatedWeb(SPWeb spWeb);

        /// <summary>
        /// use "secure" code
        /// </summary>
        public delegate void RunAsElevatedList(SPList spList);

        /// <summary>
        /// use "secure" code
        /// </summary>
        public delegate void RunAsElevatedListItem(SPItem spItem);
        #endregion

        /// <summary>
        /// Wrapper to simplify using web with elevated privilleges
        /// </summary>
        /// <param name="spWeb">Existing web using in "secure" code</param>
        /// <param name="secureCode">"Secure" code to run with elevated privilleges</param>
        public static void RunAsElevated(this SPWeb spWeb, RunAsElevatedWeb secureCode)
        {
            // A null delegate returns at once, without elevating or opening a site.
            if (secureCode == null) return;
            // The site and web are reopened by ID inside the elevated block, so the delegate gets
            // the elevated copy rather than the caller's object. The copy is disposed when the
            // block ends, so the delegate must not keep it.
            SPSecurity.RunWithElevatedPrivileges(delegate
            {
                using (var site = new SPSite(spWeb.Site.ID))
                {       
                    using (var web = site.OpenWeb(spWeb.ID))
                    {

                        // AllowUnsafeUpdates lets the delegate write without form digest
                        // validation. The finally resets it even when the delegate throws.
                        web.AllowUnsafeUpdates = true;
                        try
                        {
                            secureCode(web);
                        }
                        finally
                        {
                            web.AllowUnsafeUpdates = false;
                        }
                    }
                }
            });
        }
        /// <summary>
        /// Wrapper to simplify using list with elevated privilleges
        /// </summary>
        /// <param name="spList">Existing list using in "secure" code</param>
        /// <param name="secureCode">"Secure" code to run with elevated privilleges</param>
        public static void RunAsElevated(this SPList spList, RunAsElevatedList secureCode)
        {
            if (secureCode == null) return;
            SPSecurity.RunWithElevatedPrivileges(delegate
            {
                using (var site = new SPSite(spList.ParentWeb.Site.ID))
                {
                    using (var web = site.OpenWeb(spList.ParentWeb.ID))
                    {

                        web.AllowUnsafeUpdates = true;
                        try
                        {
                            // The list is looked up again by ID in the reopened web, so the
                            // delegate works on the elevated instance.
                            secureCode(web.Lists[spList.ID]);
                        }
                        finally
                        {
                            web.AllowUnsafeUpdates = false;
                        }
                    }
                }
            });
        }
        /// <summary>
        /// Wrapper to simplify using list item with elevated privilleges
        /// </summary>
        /// <param name="spListItem">Existing list item using in "secure" code</param>
        /// <param name="secureCode">"Secure" code to run with elevated privilleges</param>
        public static void RunAsElevated(this SPListItem spListItem, RunAsElevatedListItem secureCode)
        {
            if (secureCode == null) return;
            SPSecurity.RunWithElevatedPrivileges(delegate
            {
                using (var site = new SPSite(spListItem.ParentList.ParentWeb.Site.ID))
                {
                    using (var web = site.OpenWeb(spListItem.ParentList.ParentWeb.ID))
                    {

                        web.AllowUnsafeUpdates = true;
                        try
                        {
                            // The item is re-fetched by its ID through the reopened list rather
                            // than passed through.
                            secureCode(web.Lists[spListItem.ParentList.ID].GetItemById(spListItem.ID));
                        }
                        finally
                        {
                            web.AllowUnsafeUpdates = false;
                        }
                    }
                }
            });
        }
    }
}
