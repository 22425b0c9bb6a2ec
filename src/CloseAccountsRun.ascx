<%@ Control Language="C#" Inherits="Welririx.Billing.CloseAccountsRunTaskManager" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Platform" %>
<wx:GroupArea ID="gaCloseAccountsRun" runat="server">
    <p><wx:Label ID="lblParameter" runat="server" Text="Close Accounts Run" /></p>
    <p>Days without transactions <wx:EditBox ID="ebDaysWithoutTransactions" runat="server" /></p>
    <p>Conditional formula <wx:EditBox ID="ebConditionalFormula" runat="server" />
       <wx:EditBox ID="ebHiddenConditionalFormulaKey" runat="server" Visible="false" /></p>
    <p>Log <wx:EditBox ID="ebLog" runat="server" /></p>
    <p>Alert <wx:EditBox ID="ebAlert" runat="server" /></p>
</wx:GroupArea>
