<%-- Stand-in for the product's sign-in, which belongs to another program: it puts the session keys
     that the report page reads into the session, from the SignIn.* settings of Web.config, and
     sends the browser on to the report. --%>
<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        foreach (string key in ConfigurationManager.AppSettings.AllKeys)
            if (key.StartsWith("SignIn."))
                Session[key.Substring("SignIn.".Length)] = ConfigurationManager.AppSettings[key];
        Response.Redirect("../src/PortfolioPerformanceCommCurrency.aspx");
    }
</script>
