/*
 * Renders an ASP.NET image control as an img tag it writes itself, with markup that depends on the
 * requesting browser. OnLoad sorts the browser into a code held in BrowserType, and Render uses
 * that code to choose one of three output paths. Each path writes its attributes straight to the
 * writer but collects CSS declarations in a shared buffer through AddStyle. Render writes that
 * buffer as one style attribute after the path finishes. For IE 5.5 and later a PNG is drawn by
 * the AlphaImageLoader filter over a spacer image, downlevel browsers can get an alternate image,
 * and the designer forces the standard path.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design;

namespace Belrimex.WebControls
{
	[ToolboxDataAttribute("<{0}:PNGImage runat=server></{0}:PNGImage>"),DefaultProperty("Image"),Designer(typeof(PNGImageDesigner))]
	public class PNGImage : System.Web.UI.WebControls.Image
	{
		/// <summary>
		/// CSS declarations gathered during one Render, held as name:value; pairs.
		/// </summary>
		private StringBuilder styles;
		/// <summary>
		/// 0 means standard, 1 means IE 5.5 or later, 2 means downlevel; with any other value
		/// Render writes only the basic attributes.
		/// </summary>
		private int BrowserType = 0;

		public PNGImage()
		{
			styles = new System.Text.StringBuilder();
		}

		protected override void OnLoad(EventArgs e)
		{
			// Detection runs at load so that Render, later in the page lifecycle, sees the code.
			BrowserType = this.getBrowserType();
			base.OnLoad (e);
		}

		#region ViewState Properties

		[Description("Replaces standard PNG image with an alternate image (Transparent GIF Recommended) if browser doesn't support PNG format."),Bindable(true),
		Category("Appearance")]
		public string AlternateImageURL
		{
			get
			{
				return (string) ViewState ["AlternateImageURL"];
			}
			set
			{
				ViewState ["AlternateImageURL"] = value;
			}
		}

		[Bindable(true),
		Category("Misc"),
		Description("For IE PNG transparency on an image to work, a dummy image is required in the image tag.  Defaults to spacer.GIF.")]
		public string ImageSpacerURL
		{
			get
			{
				return (string)ViewState["ImageSpacerURL"];
			}
			set
			{
				ViewState["ImageSpacerURL"]=value;
			}
		}

		#endregion

		protected override void Render(HtmlTextWriter output)
		{
			// styles is a field, so empty it of an earlier Render's declarations
			styles.Length = 0;
			output.WriteBeginTag("img");
			RenderBasicAttributes(output);

			switch (BrowserType)
			{
				case 0: //Standard Browsers
					OutputStandardPNG(output);
					break;
				case 1: //IE 5.5 and Later
					// The match is case-sensitive, so a URL ending in .PNG takes the standard
					// path.
					if (this.ImageUrl.EndsWith(".png"))
						OutputIEPNG(output);
					else
						OutputStandardPNG(output);
					break;
				case 2: //Downlevel Browsers
					OutputDownlevelHTML(output);
					break;
			}

			// This runs after the branch because every branch may still add declarations; an empty
			// buffer writes no style attribute at all.
			if (styles.Length > 0)
				output.WriteAttribute("style", styles.ToString());

			output.Write(">");
		}

		private void OutputStandardPNG(HtmlTextWriter output)
		{
			RenderBorderBackground(output);
			RenderAdditionalStyles(output);
			output.WriteAttribute("src",ResolveClientUrl(ImageUrl));
			OutputDimensions(output);
		}

		private void OutputIEPNG(HtmlTextWriter output)
		{
			RenderBorderBackground(output);
			RenderAdditionalStyles(output);
			// With neither size set, the filter draws the image at its natural size behind a 1x1
			// spacer; otherwise it stretches the PNG to Width and Height, which are written with
			// their units, for example 120px.
			if ((this.Width == Unit.Empty) & (this.Height == Unit.Empty))
			{
				this.AddStyle("FILTER","progid:DXImageTransform.Microsoft.AlphaImageLoader(src='"+ResolveClientUrl(ImageUrl)+"', sizingMethod='image')");
				output.WriteAttribute("Width","1");
				output.WriteAttribute("Height","1");
			}
			else
			{
				this.AddStyle("FILTER","progid:DXImageTransform.Microsoft.AlphaImageLoader(src='"+ResolveClientUrl(ImageUrl)+"', sizingMethod='scale')");
				output.WriteAttribute("Width",this.Width.ToString());
				output.WriteAttribute("Height",this.Height.ToString());
			}

			// When no spacer is set, spacer.gif is stored and used.
			if (ViewState["ImageSpacerURL"]==null)
				ViewState["ImageSpacerURL"]="spacer.gif";

			output.WriteAttribute("src", (string)ViewState["ImageSpacerURL"]);			
		}

		/// <summary>
		/// Uses the HTML border attribute instead of CSS border and background styles. With no
		/// AlternateImageURL set, downlevel browsers get the PNG itself.
		/// </summary>
		private void OutputDownlevelHTML(HtmlTextWriter output)
		{
			// The alternate replaces only a .png ImageUrl; other images, and a PNG with no
			// AlternateImageURL, are sent as they are.
			if (ImageUrl.EndsWith(".png") && AlternateImageURL != null)
				output.WriteAttribute("src",ResolveClientUrl(AlternateImageURL));
			else
				output.WriteAttribute("src",ResolveClientUrl(ImageUrl));

			if (this.BorderWidth != Unit.Empty)
				output.WriteAttribute("Border",this.BorderWidth.ToString());

			OutputDimensions(output);
			RenderAdditionalStyles(output);			
		}

		private void RenderBorderBackground(HtmlTextWriter output)
		{
			if (this.BorderStyle != BorderStyle.NotSet)
				AddStyle("border-style",this.BorderStyle.ToString());

			if (!(this.BorderColor.IsEmpty))
				AddStyle("border-color",System.Drawing.ColorTranslator.ToHtml(this.BorderColor));

			if (!(this.BorderWidth.IsEmpty))
				AddStyle("border-width",this.BorderWidth.ToString()); 

			if (!(this.BackColor.IsEmpty))
				AddStyle("background-color",System.Drawing.ColorTranslator.ToHtml(this.BackColor));
		}

		private void RenderAdditionalStyles(HtmlTextWriter output)
		{
			// Copies every entry of the control's Style collection into the buffer so it reaches
			// the single style attribute.
			System.Collections.IEnumerator keys = this.Style.Keys.GetEnumerator();
			while  (keys.MoveNext())
			{
				AddStyle((string)keys.Current,this.Style[(string)keys.Current]);
			}
		}

		/// <summary>
		/// Writes only the number, so a Width of 120px is written as 120; a percentage keeps its sign.
		/// </summary>
		private void OutputDimensions(HtmlTextWriter output)
		{
			if (this.Width != Unit.Empty)
				output.WriteAttribute("Width",this.Width.Type == UnitType.Percentage ? this.Width.ToString() : this.Width.Value.ToString());

			if (this.Height != Unit.Empty)
				output.WriteAttribute("Height",this.Height.Type == UnitType.Percentage ? this.Height.ToString() : this.Height.Value.ToString());
		}


		private void RenderBasicAttributes(HtmlTextWriter output)
		{
			output.WriteAttribute("ID",this.ID);

			if (this.CssClass != "")
				output.WriteAttribute("Class",this.CssClass);

			output.WriteAttribute("Alt",AlternateText);

			if (this.ImageAlign != ImageAlign.NotSet)
				output.WriteAttribute("Align",Enum.Format(typeof(ImageAlign),ImageAlign,"g"));

			if (this.DescriptionUrl != "")
				output.WriteAttribute("longdesc",this.DescriptionUrl);

			if (this.ToolTip != "")
				output.WriteAttribute("title",this.ToolTip);

			System.Collections.IEnumerator attrKeys = this.Attributes.Keys.GetEnumerator();
			while (attrKeys.MoveNext())
			{
				// The style key is skipped because Style entries already go into the buffer;
				// writing it here would give the tag a second style attribute.
				if ((string)attrKeys.Current != "style")
					output.WriteAttribute((string)attrKeys.Current,this.Attributes[(string)attrKeys.Current]);
			}
		}

		private int getBrowserType()
		{
			
			HttpBrowserCapabilities bc = this.Context.Request.Browser;

			// Version is parsed with the invariant culture, so IE 6.0 gives 6.0 and code 1, while
			// IE 5.01 gives 5.01 and falls through to code 2 below.
			if ((bc.Browser.ToLower() == "ie") & (decimal.Parse(bc.Version, CultureInfo.InvariantCulture) >= 5.5m ))
				return 1;

			// Netscape 4 and earlier count as downlevel; later Netscape versions and unknown
			// browsers get code 0.
			if ((bc.Browser.ToLower() == "netscape") & (bc.MajorVersion <= 4 ))
				return 2;

			if ((bc.Browser.ToLower() == "ie") & (decimal.Parse(bc.Version, CultureInfo.InvariantCulture) < 5.5m ))
				return 2;

			return 0;
		}

		public void setBrowserType(int typeCode)
		{
			// Overrides the detected code; a later OnLoad replaces it again.
			BrowserType = typeCode;
		}

		private void AddStyle(string name, string val)
		{
			// Declarations are only appended, so the order they are added in is the order they
			// appear in the style attribute.
			styles.Append(name).Append(":")
				.Append(val).Append(";");
		}
	}

	#region Design-Time Helper
	public class PNGImageDesigner : System.Web.UI.Design.ControlDesigner
	{
		public override string GetDesignTimeHtml()
		{
			PNGImage control = (PNGImage)this.Component;
			if (control != null) 
			{
				// Forces the standard branch so the design surface shows the plain PNG tag.
				control.setBrowserType(0);
			}
			return base.GetDesignTimeHtml ();
		}
	}
	#endregion
}
