<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="Welririx.Billing" %>
<%@ Import Namespace="Welririx.Core" %>
<%@ Import Namespace="Welririx.Core.Data" %>
<%@ Import Namespace="Welririx.Core.Interfaces" %>
<script runat="server">
    // Does the platform dispatcher's part for one Close Accounts Run task: one applet a session,
    // the task's stored config kept for the site, the formula picker in place of the child applet.
    private CloseAccountsRunApplet m_Applet;
    private bool m_bNewApplet;

    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);

        if (ServerApplication.Data == null)
        {
            DataSet dsData = new DataSet();
            dsData.ReadXml(Server.MapPath("~/platform.xml"));
            ServerApplication.Load(dsData);
        }

        m_Applet = Session["Applet"] as CloseAccountsRunApplet;
        m_bNewApplet = m_Applet == null;
        if (m_bNewApplet)
        {
            m_Applet = new CloseAccountsRunApplet();
            Session["Applet"] = m_Applet;
        }

        Control form = m_Applet.LoadForm(this);
        phForm.Controls.Add(form);

        // The "..." button that opens the formula picker stands beside the formula.
        Button btnFormula = new Button();
        btnFormula.ID = "btnFormula";
        btnFormula.Text = "...";
        btnFormula.Click += OnFormula;
        Control formulaBox = form.FindControl("ebConditionalFormula");
        formulaBox.Parent.Controls.AddAt(formulaBox.Parent.Controls.IndexOf(formulaBox) + 1, btnFormula);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (m_bNewApplet)
        {
            Show(m_Applet.InitViewEx(1, "CloseAccountsRun", (string)Application["TaskConfig"] ?? ""));
        }
    }

    protected void OnSave(object sender, EventArgs e)
    {
        Result result = m_Applet.OnValidate();
        if (result.IsSuccess)
        {
            Application["TaskConfig"] = m_Applet.TaskConfig;
            litConfig.Text = m_Applet.TaskConfig;
        }
        Show(result);
    }

    // Lists the handlers of the event that the child applet was called for.
    protected void OnFormula(object sender, EventArgs e)
    {
        m_Applet.OnConditionFormulaPopup();
        string sMoniker = (string)m_Applet.ChildAppletParameters[0];

        IWelririxEvent formulaEvent = (IWelririxEvent)ServerApplication.NewComponent("Welririx.Core.WelririxEvent", m_Applet.CurrentUser);
        formulaEvent.ProductFamilyName = Moniker.GetFamilyName(sMoniker);
        formulaEvent.BusinessObjectName = Moniker.GetCompName(sMoniker);
        formulaEvent.Name = (string)m_Applet.ChildAppletParameters[1];
        formulaEvent.Load();

        DBOperativeCollection whereClause = new DBOperativeCollection();
        whereClause.Add(new IDOperativeByCommonID("Core", "EventHandler.Event.EventKey", ComparisonOperator.EqualTo, formulaEvent.EventKey));
        IEventHandlerCollection handlers = (IEventHandlerCollection)ServerApplication.NewComponent("Welririx.Core.EventHandlerCollection", m_Applet.CurrentUser);
        handlers.Load(whereClause);

        lbFormulas.Items.Clear();
        for (int i = 0; i < handlers.Count; i++)
        {
            lbFormulas.Items.Add(new ListItem(handlers[i].HandlerDisplayName, handlers[i].HandlerKey.ToString()));
        }
        pnlFormulas.Visible = true;
    }

    protected void OnPick(object sender, EventArgs e)
    {
        ListItem item = lbFormulas.SelectedItem;
        if (item != null)
        {
            Show(m_Applet.CloseChildApplet(int.Parse(item.Value), item.Text));
            pnlFormulas.Visible = false;
        }
    }

    protected void OnClose(object sender, EventArgs e)
    {
        m_Applet.CloseApplet();
        Session.Remove("Applet");
        Response.Redirect(Request.Path);
    }

    private void Show(Result p_Result)
    {
        lblMessage.Text = p_Result.IsSuccess ? "" : p_Result.Message;
    }
</script>
<html>
<head><title>Close Accounts Run</title></head>
<body>
<form runat="server">
    <asp:PlaceHolder ID="phForm" runat="server" />
    <asp:Panel ID="pnlFormulas" runat="server" Visible="false">
        <asp:ListBox ID="lbFormulas" runat="server" /> <asp:Button runat="server" Text="Pick" OnClick="OnPick" />
    </asp:Panel>
    <p><asp:Button runat="server" Text="Save" OnClick="OnSave" /> <asp:Button runat="server" Text="Close" OnClick="OnClose" /></p>
    <p><asp:Label ID="lblMessage" runat="server" ForeColor="Red" /></p>
    <pre><asp:Literal ID="litConfig" runat="server" Mode="Encode" /></pre>
</form>
</body>
</html>
