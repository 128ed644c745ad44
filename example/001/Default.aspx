<%@ Page Language="C#" %>
<%@ Register TagPrefix="b" Namespace="Belrimex.WebControls" Assembly="001_BelrimexWebControls" %>
<!DOCTYPE html>
<html>
<head><title>001 PNGImage and PNGImageOld</title></head>
<body>
	<b:PNGImage ID="Logo" runat="server" ImageUrl="logo.png" AlternateImageURL="logo.gif" Width="120" Height="60" AlternateText="PNGImage" />
	<b:PNGImageOld ID="LogoOld" runat="server" ImageUrl="logo.png" AlternateImageURL="logo.gif" Width="120" Height="60" AlternateText="PNGImageOld" />
</body>
</html>
