using Xunit;

namespace SPPropertyBagViewer.Tests
{
    /// <summary>
    /// The page served by the example host.
    /// </summary>
    public class PageTests : IClassFixture<ExampleHost>
    {
        /// <summary>
        /// The keys are matched exactly as the page writes them, spelling included.
        /// </summary>
        private const string EnableKeyRow = "<td>SPPropertiBagViewer_EnablePbvForListItems</td><td>";
        private const string PermissionsKeyRow = "<td>SPPropertiBagViewer_EnalblePbvForItemsPermissions</td><td>";
        private readonly ExampleHost _host;

        /// <summary>
        /// Uses the shared example host.
        /// </summary>
        public PageTests(ExampleHost host)
        {
            // One host serves every test in this class, so settings that one test posts are seen
            // by the others.
            _host = host;
        }

        /// <summary>
        /// The web's property bag, the site settings link and no list settings.
        /// </summary>
        [Fact]
        public void SitePageShowsTheWebProperties()
        {
            string page = _host.Get("");

            Assert.Contains("<h2>Site: Demo site</h2>", page);
            Assert.Contains("<td>DemoWebKey</td><td>Demo web value</td>", page);
            Assert.Contains("http://localhost/sites/demo/_layouts/15/settings.aspx", page);
            Assert.Contains("Go to site settings", page);
            // The list settings box is shown only when a list id is given.
            Assert.DoesNotContain("cbxEnableViewForItems", page);
        }

        /// <summary>
        /// The root folder's property bag, the list settings link and the web's roles.
        /// </summary>
        [Fact]
        public void ListPageShowsTheRootFolderPropertiesAndTheRoles()
        {
            string page = _host.Get("?ListId=" + ExampleHost.ListId);

            Assert.Contains("<h2>List: Documents</h2>", page);
            Assert.Contains("<td>DemoListKey</td><td>Demo list value</td>", page);
            Assert.Contains("http://localhost/sites/demo/_layouts/15/listedit.aspx?List=" + ExampleHost.ListId, page);
            Assert.Contains("Go to list settings", page);
            Assert.Contains("cbxEnableViewForItems", page);
            Assert.Contains(">Read</option>", page);
            Assert.Contains(">Contribute</option>", page);
            Assert.Contains(">Full Control</option>", page);
        }

        /// <summary>
        /// A list id that is no Guid, or names no list, shows the error instead of the grid.
        /// </summary>
        [Theory]
        [InlineData("not-a-guid", "FormatException")]
        [InlineData("00000000-0000-0000-0000-000000000001", "KeyNotFoundException")]
        public void BadListIdShowsTheError(string listId, string error)
        {
            // A text that is no Guid fails to parse, and a Guid with no list fails the stub's
            // dictionary lookup. The page shows the exception's name either way.
            string page = _host.Get("?ListId=" + listId);

            Assert.Contains(error, page);
            // With no grid, the error took the grid's place and was not shown beside it.
            Assert.DoesNotContain("gvPropertyBagDatails", page);
        }

        /// <summary>
        /// The item's property bag and the close link.
        /// </summary>
        [Fact]
        public void ItemPageShowsTheItemProperties()
        {
            string page = _host.Get("?ListId=" + ExampleHost.ListId + "&ItemId=1");

            Assert.Contains("<h2>List: Documents > Item ID: 1</h2>", page);
            Assert.Contains("<td>DemoItemKey</td><td>Demo item value</td>", page);
            Assert.Contains("javascript:window.close();", page);
            Assert.Contains(">Close</a>", page);
        }

        /// <summary>
        /// An empty bag says so; an unknown item shows the error.
        /// </summary>
        [Fact]
        public void EmptyOrUnknownItemShowsAMessage()
        {
            // Item 2 exists but has an empty property bag.
            Assert.Contains("No properties", _host.Get("?ListId=" + ExampleHost.ListId + "&ItemId=2"));

            string page = _host.Get("?ListId=" + ExampleHost.ListId + "&ItemId=99");
            // The message of the stub's GetItemById, passed through to the page.
            Assert.Contains("Item does not exist", page);
            Assert.DoesNotContain("gvPropertyBagDatails", page);
        }

        /// <summary>
        /// Applying the box with two roles saves them, and the list page shows them again.
        /// </summary>
        [Fact]
        public void ApplyingTheViewerForItemsSavesTheRoles()
        {
            string page = _host.ApplyListSettings(true, "Read", "Contribute");

            // The post-back response itself already shows the saved values in the grid.
            Assert.Contains(EnableKeyRow + "True</td>", page);
            // Roles are stored comma-joined, in the order they were selected.
            Assert.Contains(PermissionsKeyRow + "Read,Contribute</td>", page);

            page = _host.Get("?ListId=" + ExampleHost.ListId);
            // Reloading the page shows the stored state again: the box ticked and exactly the
            // saved roles selected.
            Assert.Contains("name=\"cbxEnableViewForItems\" checked=\"checked\"", page);
            Assert.Contains("<option selected=\"selected\" value=\"Read\">", page);
            Assert.Contains("<option selected=\"selected\" value=\"Contribute\">", page);
            Assert.Contains("<option value=\"Full Control\">", page);
        }

        /// <summary>
        /// The box without a role saves nothing; unticking saves False and no roles.
        /// </summary>
        [Fact]
        public void NoRoleSavesNothingAndUntickingTurnsTheViewerOff()
        {
            // Sets a known state first, so the result does not depend on which test ran before.
            _host.ApplyListSettings(true, "Full Control");

            // With no role selected the box comes back unticked and the stored roles keep their
            // earlier value.
            string page = _host.ApplyListSettings(true);
            Assert.Contains("name=\"cbxEnableViewForItems\" />", page);
            Assert.Contains(PermissionsKeyRow + "Full Control</td>", page);

            // Unticking drops the roles key even when a role is still selected.
            page = _host.ApplyListSettings(false, "Full Control");
            Assert.Contains(EnableKeyRow + "False</td>", page);
            Assert.DoesNotContain(PermissionsKeyRow + "Full Control", page);
        }
    }
}
