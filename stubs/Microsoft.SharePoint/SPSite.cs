// Stands in for SharePoint: an in-memory site, its web, the current context and elevation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// A site collection with one root web, found again by its id.
    /// </summary>
    public class SPSite : IDisposable
    {
        private static readonly Dictionary<Guid, SPWeb> RootWebs = new Dictionary<Guid, SPWeb>();

        /// <summary>
        /// Creates a new site with a root web (the host's part).
        /// </summary>
        public SPSite(string url, string title)
        {
            // SharePoint has no such constructor; its SPSite(string) opens an existing site and
            // creates none.
            ID = Guid.NewGuid();
            RootWeb = new SPWeb(this, url, title);
            RootWebs[ID] = RootWeb;
        }

        /// <summary>
        /// Opens an existing site by its id; throws when there is none.
        /// </summary>
        public SPSite(Guid id)
        {
            RootWeb = RootWebs[id];
            ID = id;
        }

        /// <summary>
        /// Site identifier
        /// </summary>
        public Guid ID { get; }

        /// <summary>
        /// The site's only web
        /// </summary>
        public SPWeb RootWeb { get; }

        /// <summary>
        /// Opens a web of this site by its id; throws when there is none.
        /// </summary>
        public SPWeb OpenWeb(Guid id)
        {
            return RootWeb.ID == id ? RootWeb : throw new ArgumentException("Web does not exist: " + id);
        }

        /// <summary>
        /// Nothing to release in memory.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A web: its property bag, lists and role definitions.
    /// </summary>
    public class SPWeb : IDisposable
    {
        internal SPWeb(SPSite site, string url, string title)
        {
            Site = site;
            Url = url;
            Title = title;
            Lists = new SPListCollection(this);
        }

        /// <summary>
        /// Web identifier
        /// </summary>
        public Guid ID { get; } = Guid.NewGuid();

        /// <summary>
        /// Site the web belongs to
        /// </summary>
        public SPSite Site { get; }

        /// <summary>
        /// Web title
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// Absolute web url
        /// </summary>
        public string Url { get; }

        /// <summary>
        /// Whether updates from a GET request are allowed
        /// </summary>
        public bool AllowUnsafeUpdates { get; set; }

        /// <summary>
        /// The web's property bag
        /// </summary>
        public Hashtable AllProperties { get; } = new Hashtable();

        /// <summary>
        /// The same property bag as AllProperties
        /// </summary>
        public Hashtable Properties => AllProperties;

        /// <summary>
        /// Lists of the web
        /// </summary>
        public SPListCollection Lists { get; }

        /// <summary>
        /// Role definitions of the web
        /// </summary>
        public List<SPRoleDefinition> RoleDefinitions { get; } = new List<SPRoleDefinition>();

        /// <summary>
        /// Nothing to release in memory.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The current request's context, set by the host.
    /// </summary>
    public class SPContext
    {
        /// <summary>
        /// Creates a context for a web.
        /// </summary>
        public SPContext(SPWeb web)
        {
            Web = web;
        }

        /// <summary>
        /// Current context, or null where none was set
        /// </summary>
        public static SPContext Current { get; set; }

        /// <summary>
        /// Current web
        /// </summary>
        public SPWeb Web { get; }
    }

    /// <summary>
    /// Runs code with elevated privileges.
    /// </summary>
    public static class SPSecurity
    {
        /// <summary>
        /// Runs the code; there are no permission checks to lift here.
        /// </summary>
        public static void RunWithElevatedPrivileges(Action secureCode)
        {
            // Runs the code as the caller in this stub; SharePoint runs it under the application
            // pool's identity.
            secureCode();
        }
    }
}
