/*
 * Renders an ASP.NET image whose markup depends on a browser category that OnLoad detects.
 * Category 0 gives a plain image with border and background styles. Category 1 (IE 5.5 and later)
 * swaps a .png source for a spacer image and draws the PNG through an AlphaImageLoader filter.
 * Category 2 points src at an alternate image when one is set. Render and AddAttributesToRender
 * both read BrowserType, so OnLoad must run before rendering; the designer sets category 0 itself.
 * Optional URLs are kept in ViewState.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Belrimex.WebControls
{
	[DefaultProperty("Image"), ToolboxData("<{0}:PNGImageOld runat=server></{0}:PNGImageOld>"), Designer(typeof(Belrimex.WebControls.PNGImageDesignerOld))] 
	public class PNGImageOld : System.Web.UI.WebControls.Image
	{
		/// <summary>
		/// Browser category read during rendering: 0 standard, 1 IE with filter support, 2 no alpha
		/// support. It stays 0 until OnLoad or setBrowserType changes it.
		/// </summary>
		int BrowserType=0;

		protected override void OnLoad(EventArgs e)
		{
			BrowserType=this.getBrowserType();
			base.OnLoad(e);
		}

		[Bindable(true), Category("Appearance"), Description("Replaces standard PNG image with an alternate image (Transparent GIF Recommended) if browser doesn't support PNG format.")]
		public string AlternateImageURL
		{
			get
			{
				return((string) ViewState["AlternateImageURL"]); 
			}

			set
			{
				ViewState["AlternateImageURL"]=value; 
			}
		}


		[Bindable(true), Category("Misc"), Description("For IE PNG transparency on an image to work, a dummy image is required in the image tag.  Defaults to spacer.GIF.")]
		public string ImageSpacerURL
		{
			get
			{
				return((string) ViewState["ImageSpacerURL"]);
			}

			set
			{
				ViewState["ImageSpacerURL"]=value;
			}
		}

		protected override void Render(HtmlTextWriter output)
		{
			switch(BrowserType)
			{
				case 0:
					OutputStandardPNG(output);
					break;
				case 1:
					{
						// Only URLs ending in lowercase ".png" take the filter path, so "logo.PNG"
						// or a URL with a query string renders as an ordinary image.
						if (this.ImageUrl.EndsWith(".png"))
							OutputIEPNG(output);
						else
							base.Render(output);
						break;
					}
				case 2:
					{
						// With no alternate URL set, the PNG is rendered unchanged.
						if (ViewState["AlternateImageURL"]!=null)
							output.AddAttribute("src",ResolveClientUrl((string)ViewState["AlternateImageURL"]));
						base.Render(output);		
						break;
					}
			}
		}

		void OutputStandardPNG(HtmlTextWriter output)
		{
			// These become CSS entries on Style before base rendering runs.
			if (this.BorderStyle!=BorderStyle.NotSet)
				Style.Add("border-style", this.BorderStyle.ToString());
			if (!this.BorderColor.IsEmpty)
				Style.Add("border-color", ColorTranslator.ToHtml(this.BorderColor));
			if (!this.BorderWidth.IsEmpty)
				Style.Add("border-width", this.BorderWidth.ToString());
			if (!this.BackColor.IsEmpty)
				Style.Add("background-color", ColorTranslator.ToHtml(this.BackColor));

			base.Render(output);
		}

		void OutputIEPNG(HtmlTextWriter output)
		{
			// Both sizes must be empty. The img is then 1x1 and sizingMethod 'image' lets the
			// filter take the PNG's own size. With either size set, 'scale' stretches the PNG to
			// the img box.
			if(this.Width==Unit.Empty & this.Height==Unit.Empty)
			{
				output.AddAttribute("Width","1");
				output.AddAttribute("Height","1");
				output.AddStyleAttribute("FILTER", "progid:DXImageTransform.Microsoft.AlphaImageLoader(src='" + ResolveClientUrl(this.ImageUrl) + "', sizingMethod='image')");
			}
			else
				output.AddStyleAttribute("FILTER", "progid:DXImageTransform.Microsoft.AlphaImageLoader(src='" + ResolveClientUrl(this.ImageUrl) + "', sizingMethod='scale')");
			
			// ImageUrl is swapped for the spacer only while base.Render emits src, then restored
			// so later code reads the PNG URL again.
			string oldImage=ImageUrl;

			// Falls back to the relative "spacer.gif" and stores that default in ViewState.
			if (ViewState["ImageSpacerURL"]==null)
				ViewState["ImageSpacerURL"]="spacer.gif";
			ImageUrl=(string)(ViewState["ImageSpacerURL"]);

			base.Render(output);
			ImageUrl=oldImage;
		}

		protected override void AddAttributesToRender(HtmlTextWriter output)
		{
			output.AddAttribute(HtmlTextWriterAttribute.Id, this.ID);
			output.AddAttribute(HtmlTextWriterAttribute.Class, this.CssClass);

			if (this.ImageUrl!="")
				output.AddAttribute(HtmlTextWriterAttribute.Src, ResolveClientUrl(this.ImageUrl));

			output.AddAttribute(HtmlTextWriterAttribute.Alt, this.AlternateText);

			if (this.ImageAlign!=System.Web.UI.WebControls.ImageAlign.NotSet)
				output.AddAttribute(HtmlTextWriterAttribute.Align, Enum.Format(typeof(ImageAlign), this.ImageAlign, "g"));

			if (!this.BorderWidth.IsEmpty)
			{
				// Standard browsers get a CSS border-width; categories 1 and 2 get the HTML border
				// attribute instead.
				if (BrowserType==0)
					output.AddStyleAttribute(HtmlTextWriterStyle.BorderWidth, this.BorderWidth.ToString());
				if (BrowserType==1)
					output.AddAttribute(HtmlTextWriterAttribute.Border, this.BorderWidth.ToString());
				if (BrowserType==2)
					output.AddAttribute(HtmlTextWriterAttribute.Border, this.BorderWidth.ToString());
			}

			if (this.Width!=Unit.Empty)
				output.AddAttribute(HtmlTextWriterAttribute.Width, ((int) this.Width.Value).ToString());
			if (this.Height!=Unit.Empty)
				output.AddAttribute(HtmlTextWriterAttribute.Height, ((int) this.Height.Value).ToString());
			if (this.DescriptionUrl!="")
				output.AddAttribute("longdesc", this.DescriptionUrl);
			
			// Category 2 gets no CSS border or background entries.
			switch(BrowserType)
			{
				case 0:
				case 1:
				{
					if (this.BorderStyle!=BorderStyle.NotSet)
						output.AddStyleAttribute("border-style", this.BorderStyle.ToString());
					if (!this.BorderColor.IsEmpty)
						output.AddStyleAttribute("border-color", ColorTranslator.ToHtml(this.BorderColor));
					if (!this.BorderWidth.IsEmpty)
						output.AddStyleAttribute("border-width", this.BorderWidth.ToString());
					if (!this.BackColor.IsEmpty)
						output.AddStyleAttribute("background-color", ColorTranslator.ToHtml(this.BackColor));
					break;
				}
				case 2:
				{
					break;
				}

			}

			base.AddAttributesToRender(output);
		}

		private int getBrowserType()
		{
			HttpBrowserCapabilities caps=this.Context.Request.Browser;

			// Worked cases: IE "6.0" gives 1, IE "5.01" falls to the third branch and gives 2,
			// Netscape 4 gives 2, and any other browser gives 0.
			if ((caps.Browser.ToLower() == "ie") & (decimal.Parse(caps.Version, CultureInfo.InvariantCulture) >= 5.5M))
				// I am IE 5.5 and above
				return 1;
			else if ((caps.Browser.ToLower() == "netscape") & (caps.MajorVersion <= 4))
				// Netscape 4x - no alpha layer transparency support
				return 2;
			else if ((caps.Browser.ToLower() == "ie") & (decimal.Parse(caps.Version, CultureInfo.InvariantCulture) < 5.5M))
				// IE older than 5.5
				return 2;

			return 0;
		}

		/// <summary>
		/// OnLoad overwrites this value, so a call made before load has no lasting effect.
		/// </summary>
		public void setBrowserType(int typeCode)
		{
			BrowserType=typeCode;
		}
	}
	public class PNGImageDesignerOld : System.Web.UI.Design.ControlDesigner
	{
		/// <summary>
		/// Forces category 0 so the design-time preview uses standard rendering.
		/// </summary>
		public override string GetDesignTimeHtml()
		{
			PNGImageOld img=(PNGImageOld)this.Component;
			if (img!=null)
				img.setBrowserType(0);
			return base.GetDesignTimeHtml ();
		}

	}
}
