namespace SPPropertyBagViewer.Layouts.SPPropertyBagViewer
{
    public partial class SPPropertyBagViewer
    {
        protected global::System.Web.UI.WebControls.LinkButton btnReturn;

        protected global::System.Web.UI.WebControls.Panel listPBConfig;

        protected global::System.Web.UI.WebControls.CheckBox cbxEnableViewForItems;

        protected global::System.Web.UI.WebControls.ListBox lbPermissions;

        protected global::System.Web.UI.WebControls.Button btnApplyListSettings;

        protected global::System.Web.UI.WebControls.PlaceHolder ErrorMessage;

        protected global::System.Web.UI.WebControls.Literal ErrorMessageText;

        protected global::System.Web.UI.WebControls.Panel MainInfo;

        protected global::System.Web.UI.WebControls.GridView gvPropertyBagDatails;
    }
}
