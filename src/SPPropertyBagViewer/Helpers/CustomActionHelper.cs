using Microsoft.SharePoint;

namespace SPPropertyBagViewer.Helpers
{

    public static class CustomActionHelper
    {
        /// <summary>
        /// Deletes EditControlBlock menu cutom action.
        /// </summary>
        /// <param name="spList">List to delete custom action</param>
        /// <param name="title">Deleting menu element title</param>
        public static void DeleteEcbCustomAction(this SPList spList,string title)
        {
            // The name is the title with spaces removed. AddEcbCutomAction derives it the same
            // way, so passing the same title finds the action that method added.
            string name = title.Replace(" ","");
            RunAsHelper.RunAsElevated(spList, list =>
            {
                SPUserCustomActionCollection userCustomActions = list.UserCustomActions;
                foreach (SPUserCustomAction userCustomAction in userCustomActions)
                {
                    // Both name and location must match. Only the first match is deleted, and the
                    // break stops enumerating the collection once Delete has changed it.
                    if (userCustomAction.Name == name && userCustomAction.Location== "EditControlBlock")
                    {

                        userCustomAction.Delete();
                        list.Update();
                        break;
                    }
                }
            });
        }
        
        /// <summary>
        /// Adds new EditControlBlock Menu element
        /// </summary>
        /// <param name="spList">List to add custom action</param>
        /// <param name="title">Custom action title</param>
        /// <param name="url">Redirect url</param>
        /// <param name="right">Required permission for custom action</param>
        public static void AddEcbCutomAction(this SPList spList, string title, string url, SPBasePermissions right = SPBasePermissions.EditListItems)
        {
            string name = title.Replace(" ", "");
            RunAsHelper.RunAsElevated(spList, list =>
            {

                SPUserCustomAction customAction = list.UserCustomActions.Add();
                customAction.Name = name;
                customAction.Rights = right;
                customAction.Location = "EditControlBlock";
                customAction.Url = url;
                customAction.Sequence = 10001;
                customAction.Title = title;
                customAction.Update();
                list.Update();

            });
        }
    }
}
