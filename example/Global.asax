<%@ Application Language="C#" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<script runat="server">
    // The example host: does SharePoint's part by creating stand-in content and setting the current context.
    void Application_Start(object sender, EventArgs e)
    {
        SPWeb web = new SPSite("http://localhost/sites/demo", "Demo site").RootWeb;
        web.AllProperties["vti_defaultlanguage"] = "en-us";
        web.AllProperties["DemoWebKey"] = "Demo web value";
        web.RoleDefinitions.Add(new SPRoleDefinition { Name = "Read", BasePermissions = SPBasePermissions.ViewListItems | SPBasePermissions.OpenItems });
        web.RoleDefinitions.Add(new SPRoleDefinition { Name = "Contribute", BasePermissions = SPBasePermissions.ViewListItems | SPBasePermissions.AddListItems | SPBasePermissions.EditListItems });
        web.RoleDefinitions.Add(new SPRoleDefinition { Name = "Full Control", BasePermissions = SPBasePermissions.ViewListItems | SPBasePermissions.AddListItems | SPBasePermissions.EditListItems | SPBasePermissions.OpenItems });
        SPList list = web.Lists.Add(new Guid("5c6b8c4e-2f0a-4d7e-9b1a-3e2f4a5b6c7d"), "Documents");
        list.RootFolder.Properties["vti_listtitle"] = "Documents";
        list.RootFolder.Properties["DemoListKey"] = "Demo list value";
        SPListItem item = list.AddItem();
        item.Properties["vti_title"] = "First item";
        item.Properties["DemoItemKey"] = "Demo item value";
        list.AddItem();
        SPContext.Current = new SPContext(web);
    }
</script>
