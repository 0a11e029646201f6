<%@ Page Language="C#" %>
<%@ Register TagPrefix="bv" Namespace="BotVerifyASPNET" Assembly="BotVerify" %>
<script runat="server">
	protected void Check_Click(object sender, EventArgs e)
	{
		Result.Text = Challenge.IsValidate(Typed.Text) ? "Right: the code matches." : "Wrong: try the new picture.";
	}
</script>
<html>
<head><title>BotVerify</title></head>
<body>
	<form runat="server">
		<bv:BotVerify id="Challenge" runat="server" />
		<p>
			<asp:TextBox id="Typed" runat="server" />
			<asp:Button id="Check" runat="server" Text="Check" OnClick="Check_Click" />
			<asp:Label id="Result" runat="server" />
		</p>
	</form>
</body>
</html>
