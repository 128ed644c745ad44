<%@ Page Language="C#" %>
<%@ Register TagPrefix="b" Namespace="Belrimex.WebControls" Assembly="002_BelrimexWebControls" %>
<!DOCTYPE html>
<html>
<head><title>002 PNGImage</title></head>
<body>
	<b:PNGImage ID="Logo" runat="server" ImageUrl="logo.png" AlternateImageURL="logo.gif" Width="120" Height="60" AlternateText="PNGImage" />
</body>
</html>
