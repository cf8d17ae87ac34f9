<%@ Page Language="C#" AutoEventWireup="true" %>
<%@ Register Assembly="Site" Namespace="Oblelor.Components" TagPrefix="ob" %>
<%@ Import Namespace="Oblelor.Components" %>
<%@ Import Namespace="System.Drawing" %>
<script runat="server">
    // Example of the ChartReport control (src/Oblelor/Components): two rows of three points.
    // ?type=Bar|Pie|Pie3D|PieCirque3D|Zline picks the chart kind.
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request.QueryString["type"] != null)
            Chart1.ChartType = (ChartType)Enum.Parse(typeof(ChartType), Request.QueryString["type"]);
        ChartRowCollection rows = new ChartRowCollection();
        ChartRow sales = new ChartRow("2025", Color.SteelBlue);
        sales.ChartPoints.Add(new ChartPoint("Q1", 10));
        sales.ChartPoints.Add(new ChartPoint("Q2", 25));
        sales.ChartPoints.Add(new ChartPoint("Q3", 40));
        rows.Add(sales);
        ChartRow costs = new ChartRow("2026", Color.OrangeRed);
        costs.ChartPoints.Add(new ChartPoint("Q1", 8));
        costs.ChartPoints.Add(new ChartPoint("Q2", 30));
        costs.ChartPoints.Add(new ChartPoint("Q3", 20));
        rows.Add(costs);
        Chart1.ChartRowCollection = rows;
    }
</script>
<html>
<body>
    <form id="form1" runat="server">
        <ob:ChartReport ID="Chart1" runat="server" ChartString="Sales" ImageType="Jpeg" Width="400" Height="300" />
    </form>
</body>
</html>
