using System;
using Microsoft.SharePoint;
using SPPropertyBagViewer.Helpers;
using Xunit;

namespace SPPropertyBagViewer.Tests
{
    /// <summary>
    /// The public helpers that other farm code calls.
    /// </summary>
    public class HelperTests
    {
        private static SPList NewList()
        {
            // A new site for each call, so no two tests share a list or a web.
            return new SPSite("http://localhost/sites/test", "Test").RootWeb.Lists.Add(Guid.NewGuid(), "Tasks");
        }

        /// <summary>
        /// The item is reached again through its site and web, with unsafe updates on only during the call.
        /// </summary>
        [Fact]
        public void RunAsElevatedRunsOnTheSameItemWithUnsafeUpdatesOnlyDuringTheCall()
        {
            SPListItem item = NewList().AddItem();
            SPWeb web = item.ParentList.ParentWeb;
            SPItem seen = null;
            bool unsafeDuringCall = false;

            item.RunAsElevated(elevated =>
            {
                seen = elevated;
                // Read inside the call; the assert after the call checks that it was reset.
                unsafeDuringCall = web.AllowUnsafeUpdates;
            });

            Assert.Same(item, seen);
            Assert.True(unsafeDuringCall);
            Assert.False(web.AllowUnsafeUpdates);
        }

        /// <summary>
        /// Code that throws still leaves unsafe updates off.
        /// </summary>
        [Fact]
        public void RunAsElevatedTurnsUnsafeUpdatesOffWhenTheCodeThrows()
        {
            SPWeb web = NewList().ParentWeb;

            // The exception must come out of the helper unchanged, and unsafe updates must still
            // be reset.
            Assert.Throws<InvalidOperationException>(() => web.RunAsElevated(elevated => throw new InvalidOperationException()));

            Assert.False(web.AllowUnsafeUpdates);
        }

        /// <summary>
        /// The item menu action is added, then deleted; an action elsewhere with the same name stays.
        /// </summary>
        [Fact]
        public void AddThenDeleteEcbCustomAction()
        {
            SPList list = NewList();
            SPUserCustomAction ribbonAction = list.UserCustomActions.Add();
            ribbonAction.Name = "ProperyBagViwer";
            // Same name as the action the helper adds, but another location, so the delete must
            // not match on the name alone.
            ribbonAction.Location = "CommandUI.Ribbon";

            list.AddEcbCutomAction("Propery Bag Viwer", "javascript:open();", SPBasePermissions.OpenItems);

            SPUserCustomAction action = Assert.Single(list.UserCustomActions, a => a.Location == "EditControlBlock");
            Assert.Equal("ProperyBagViwer", action.Name);
            Assert.Equal("Propery Bag Viwer", action.Title);
            Assert.Equal("javascript:open();", action.Url);
            Assert.Equal(10001, action.Sequence);
            Assert.Equal(SPBasePermissions.OpenItems, action.Rights);

            list.DeleteEcbCustomAction("Propery Bag Viwer");

            // Single also proves that the item menu action is gone.
            Assert.Same(ribbonAction, Assert.Single(list.UserCustomActions));
        }
    }
}
