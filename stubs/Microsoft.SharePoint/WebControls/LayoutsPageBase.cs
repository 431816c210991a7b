// Stands in for SharePoint: the base of pages under _layouts, here a plain Web Forms page.
namespace Microsoft.SharePoint.WebControls
{
    /// <summary>
    /// Base class of application pages.
    /// </summary>
    public class LayoutsPageBase : System.Web.UI.Page
    {
    }
}
