/*
 * Drives CloseAccountsRunApplet through the members a host uses and checks its form boxes, its
 * TaskConfig XML and the results of GetCondition. Each test gets a new instance of this class, so
 * the constructor rebuilds the applet, the form and the platform data store. ServerApplication is
 * static, so every constructor run replaces the store that all the stubs read. The form's boxes
 * stay reachable both through the applet's bound names and through FindControl by plain ID.
 */
namespace Welririx.Billing.Tests
{
    using System;
    using System.Data;
    using System.Linq;
    using System.Reflection;
    using System.Web.UI;

    using Welririx.Core;
    using Xunit;

    /// <summary>
    /// Drives the applet as the host does: its form holds a control for each one that
    /// CloseAccountsRunTaskManager declares, and the platform data store holds the rows below.
    /// </summary>
    public class CloseAccountsRunAppletTests
    {
        /// <summary>
        /// Each value here matches a store row: handler 42, log type DETAIL and alert key 7 (code
        /// LOWBAL).
        /// </summary>
        private const string m_StoredConfig =
            "<CloseAccountsRunTaskCondition><ConditionalFormulaKey>42</ConditionalFormulaKey>" +
            "<ConditionalFomulaName>Dormant accounts</ConditionalFomulaName><DaysWithoutTransactions>30</DaysWithoutTransactions>" +
            "<AccountLog>DETAIL</AccountLog><Alert>7</Alert></CloseAccountsRunTaskCondition>";

        private readonly CloseAccountsRunApplet m_Applet = new CloseAccountsRunApplet();
        private readonly Control m_Form = new CloseAccountsRunTaskManager();

        public CloseAccountsRunAppletTests()
        {
            DataSet dsData = new DataSet();
            AddTable(dsData, "AlertDefinition", "AlertDefnKey,Code", "7,LOWBAL");
            AddTable(dsData, "LogType", "Code", "DETAIL");
            AddTable(dsData, "WelririxEvent", "EventKey,ProductFamilyName,BusinessObjectName,Name", "3,Billing,CloseAccountsRun,ConditionFormula");
            // Handler 43 hangs under event 4, not the ConditionFormula event 3, so the theory
            // expects naming it to fail with code 200.
            AddTable(dsData, "EventHandler", "HandlerKey,EventKey,HandlerDisplayName", "42,3,Dormant accounts", "43,4,Other event's handler");
            // Only InvalidLog has a message row, so the theory expects the other failures to carry
            // their bare id as the message.
            AddTable(dsData, "LocalString", "Id,Text", "InvalidLog,Unknown log type");
            ServerApplication.Load(dsData);

            // Creates one control for each private field that CloseAccountsRunTaskManager
            // declares, typed as that field and with its name as the ID, so the IDs match the
            // names the applet looks for.
            foreach (FieldInfo field in typeof(CloseAccountsRunTaskManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                Control control = (Control)Activator.CreateInstance(field.FieldType);
                control.ID = field.Name;
                m_Form.Controls.Add(control);
            }

            // BindForm keys each control as the applet's type name, "_" and the ID, for example
            // "CloseAccountsRunApplet_ebLog".
            m_Applet.BindForm(m_Form);
        }

        [Fact]
        public void InitViewExFillsTheFormFromTheStoredConfig()
        {
            Assert.True(m_Applet.InitViewEx(1, "task", m_StoredConfig).IsSuccess);

            Assert.Equal("30", Box("ebDaysWithoutTransactions"));
            Assert.Equal("Dormant accounts", Box("ebConditionalFormula"));
            Assert.Equal("42", Box("ebHiddenConditionalFormulaKey"));
            Assert.Equal("DETAIL", Box("ebLog"));
            Assert.Equal("LOWBAL", Box("ebAlert"));
        }

        [Fact]
        public void NewTaskSavesWhatIsEntered()
        {
            Assert.True(m_Applet.InitViewEx(1, "task", "").IsSuccess);
            Fill("12", "", "DETAIL", "");

            Assert.True(m_Applet.OnValidate().IsSuccess);
            Assert.Contains("<DaysWithoutTransactions>12</DaysWithoutTransactions>", m_Applet.TaskConfig);
        }

        [Fact]
        public void PickedFormulaFillsItsBoxes()
        {
            m_Applet.OnConditionFormulaPopup();
            // Only the first two parameters are compared: the moniker and the event name that the
            // picker is opened for.
            Assert.Equal(new object[] { "Welririx.Billing.CloseAccountsRun", "ConditionFormula" }, m_Applet.ChildAppletParameters.Take(2));

            // CloseChildApplet hands these values to the delegate the applet gave when it opened
            // the picker, and then clears the open child.
            m_Applet.CloseChildApplet(42, "Dormant accounts");

            Assert.Equal("42", Box("ebHiddenConditionalFormulaKey"));
            Assert.Equal("Dormant accounts", Box("ebConditionalFormula"));
        }

        [Fact]
        public void GetConditionReturnsTheCheckedForm()
        {
            m_Applet.InitViewEx(1, "task", "");
            // The formula name is typed in a different case, and the test expects it still to
            // resolve to handler 42.
            Fill("0", "dormant ACCOUNTS", "DETAIL", "LOWBAL");

            object condition;
            Assert.True(m_Applet.GetCondition(1, out condition).IsSuccess);

            CloseAccountsRunTaskCondition saved = (CloseAccountsRunTaskCondition)condition;
            // Zero days is accepted; "-1" fails with code 100 in the theory.
            Assert.Equal(0, saved.DaysWithoutTransactions);
            Assert.Equal(42, saved.ConditionalFormulaKey);
            Assert.Equal("42", Box("ebHiddenConditionalFormulaKey"));
            Assert.Equal("DETAIL", saved.AccountLog);
            // The alert is entered by code, LOWBAL, but saved as its key, 7, from the
            // AlertDefinition row.
            Assert.Equal(7, saved.Alert);
        }

        [Fact]
        public void TaskConfigGoesToTheBatchProcessAndBack()
        {
            m_Applet.InitViewEx(1, "task", m_StoredConfig);
            CloseAccountsRunApplet reopened = new CloseAccountsRunApplet();
            reopened.TaskConfig = m_Applet.TaskConfig;

            Assert.Equal(m_Applet.TaskConfig, reopened.TaskConfig);
            Assert.Contains("<Alert>7</Alert>", reopened.TaskConfig);
            // A config that carries a DTD with an entity is expected to be refused with
            // InvalidOperationException rather than read.
            Assert.Throws<InvalidOperationException>(() => reopened.TaskConfig = "<!DOCTYPE x [<!ENTITY e \"1\">]>" + m_StoredConfig);
        }

        [Fact]
        public void CloseDropsTheConfig()
        {
            m_Applet.InitViewEx(1, "task", m_StoredConfig);
            m_Applet.CloseApplet();

            Assert.Equal("", m_Applet.TaskConfig);
        }

        [Theory]
        [InlineData("-1", "", "", "", 100, "InvalidDaysWithoutTransactions")]
        [InlineData("", "Other event's handler", "", "", 200, "InvalidConditionFormula")]
        [InlineData("", "", "", "NOALERT", 300, "InvalidAlert")]
        [InlineData("", "", "NOLOG", "", 400, "Unknown log type")]
        public void InvalidFieldFailsWithItsCode(string p_sDays, string p_sFormula, string p_sLog, string p_sAlert, long p_lCode, string p_sMessage)
        {
            // Starts from the stored config, so the hidden key box holds 42 before the four
            // visible boxes are overwritten.
            m_Applet.InitViewEx(1, "task", m_StoredConfig);
            Fill(p_sDays, p_sFormula, p_sLog, p_sAlert);

            object condition;
            Result result = m_Applet.GetCondition(1, out condition);

            Assert.False(result.IsSuccess);
            Assert.Equal(p_lCode, result.Code);
            Assert.Equal(p_sMessage, result.Message);
            Assert.Null(condition);
        }

        private static void AddTable(DataSet p_dsData, string p_sName, string p_sColumns, params string[] p_sRows)
        {
            DataTable table = p_dsData.Tables.Add(p_sName);
            foreach (string sColumn in p_sColumns.Split(','))
            {
                table.Columns.Add(sColumn);
            }

            foreach (string sRow in p_sRows)
            {
                // The string array goes in as the row's values in column order; splitting on
                // commas means no value can hold a comma.
                table.Rows.Add(sRow.Split(','));
            }
        }

        private string Box(string p_sID)
        {
            return TextControl(p_sID).Text;
        }

        private void Fill(string p_sDays, string p_sFormula, string p_sLog, string p_sAlert)
        {
            TextControl("ebDaysWithoutTransactions").Text = p_sDays;
            TextControl("ebConditionalFormula").Text = p_sFormula;
            TextControl("ebLog").Text = p_sLog;
            TextControl("ebAlert").Text = p_sAlert;
        }

        private ITextControl TextControl(string p_sID)
        {
            return (ITextControl)m_Form.FindControl(p_sID);
        }
    }
}
