/*
 * Code-behind for the condition editor user control. It declares the group area, label and edit
 * boxes, and the edit box names match the ids that CloseAccountsRunApplet reads and writes,
 * including the hidden formula key box.
 */
namespace Welririx.Billing
{
    using System;
    
    using Welririx.Core;
    using Welririx.Core.Data;
    using Welririx.Core.Business.Interfaces;
    using Welririx.Core.Security;
    using Welririx.Core.Security.Interfaces;
    using Welririx.UI;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Dispatcher;
    using Welririx.UI.Web.Controls;

    public class CloseAccountsRunTaskManager : System.Web.UI.UserControl
    {
	    # region Variables
	    protected Welririx.UI.Web.Controls.GroupArea gaCloseAccountsRun;
	    protected Welririx.UI.Web.Controls.Label lblParameter;
        protected Welririx.UI.Web.Controls.EditBox ebConditionalFormula;
        protected Welririx.UI.Web.Controls.EditBox ebHiddenConditionalFormulaKey;
        protected Welririx.UI.Web.Controls.EditBox ebDaysWithoutTransactions;
        protected Welririx.UI.Web.Controls.EditBox ebLog;
        protected Welririx.UI.Web.Controls.EditBox ebAlert;
        #endregion

        /// <summary>
        /// Page load does nothing here; the boxes get their values from elsewhere.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
