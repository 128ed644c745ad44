using System; 
using System.ComponentModel; 
using System.ComponentModel.Design; 
using System.Drawing; 
using System.Drawing.Design; 
using System.Web; 
using System.Text;
using System.Web.UI; 
using System.Web.SessionState; 
using System.Web.UI.Design; 
using System.Web.UI.Design.WebControls; 
using System.Web.UI.WebControls; 
using System.Web.UI.HtmlControls;

namespace Belrimex.WebControls
{  
	[ToolboxData("<{0}:PNGImage runat=server></{0}:PNGImage>"), 
	DefaultProperty("Image"), 
	Designer(typeof(PNGImageDesigner))]
	public class PNGImage : System.Web.UI.WebControls.Image
	{
		/// <summary>
		/// Supported is 0, so it is the value of an unset field.
		/// </summary>
		public enum PngSupport : int
		{
			Supported = 0,
			NotSupported,
			RequiresFilter
		}

		#region class properties

		PngSupport pngSupport;
		StringBuilder styles;

		public PNGImage()
		{
			styles = new StringBuilder();

		}
		
		/// <summary>
		/// The support level is computed before base.OnLoad so it is already set when Render runs.
		/// A control that never loads, as in the designer, keeps the field default of Supported.
		/// </summary>
		protected override void OnLoad (EventArgs e)
		{
			//called at start of load to include pre-loaded sizing
			pngSupport = this.getBrowserType();
			base.OnLoad (e);
		}

		[Bindable(true),
		Category("Appearance"),
		Description("Replaces standard PNG image with an alternate image (Transparent GIF Recommended) if browser doesn't support PNG format.")]
		public string AlternateImageURL
		{
			get
			{
				return (string) ViewState["AlternateImageURL"]; 
			}
			set
			{
				ViewState["AlternateImageURL"] = value; 
			}
		}
		

		[Bindable(true),
		Category("Misc"),
		Description("For IE PNG transparency on an image to work, a dummy image is required in the image tag.  Defaults to spacer.GIF.")]
		public string ImageSpacerURL
		{
			get
			{
				return (string) ViewState["ImageSpacerURL"]; 
			}
			set
			{
				ViewState["ImageSpacerURL"] = value; 
			}
		}

		#endregion
	
		#region "providers"

		protected override void Render(HtmlTextWriter output)
		{
			// styles is a field, so empty it of an earlier Render's declarations
			styles.Length = 0;

			// start the IMG element                                      
			output.WriteBeginTag("img"); 
			
			// render all the basic attributes - id,class,alt,align,longdesc
			RenderBasicAttributes(output);

			// if the browser is modern enough, render the normal PNG element
			switch (pngSupport)
			{
				case PngSupport.Supported:
					OutputStandardPNG(output); // PNG
					break;
				case PngSupport.RequiresFilter:
					// Only URLs ending in lowercase ".png" get the filter. Other images render as
					// plain img tags, even in IE 5.5 and 6.
					if(this.ImageUrl.EndsWith(".png"))
					{
						OutputIEPNG(output); // IE 5 - 6.0 IEPNG
					}
					else
					{
						OutputStandardPNG(output); //non-PNG image in IE6 - ignore filter
					}
					break;
				case PngSupport.NotSupported:
					OutputDownlevelHTML(output); // downlevel
					break;
			}
			

			// render any styles
			if(styles.Length > 0)
			{
				output.WriteAttribute("style",styles.ToString());
			}

			// close the tag
			output.Write(" />");

		}

		private void OutputStandardPNG(HtmlTextWriter output)
		{
			// render appropriate PNG element

			// render border, background and any other styles
			RenderBorderBackground(output);
			RenderAdditionalStyles(output);

			// render if we have dimensions
			output.WriteAttribute("src",ResolveClientUrl(this.ImageUrl));
			OutputDimensions(output);	
		}

		private void OutputIEPNG(HtmlTextWriter output)
		{
			// render appropriate PNG element

			// render border, background and any other styles
			RenderBorderBackground(output);
			RenderAdditionalStyles(output);
			
			// render height and width
			if(Width == System.Web.UI.WebControls.Unit.Empty &
					Height == System.Web.UI.WebControls.Unit.Empty)
			{
				AddStyle("FILTER", "progid:DXImageTransform.Microsoft.AlphaImageLoader(src='" + ResolveClientUrl(ImageUrl) + "', sizingMethod='image')");
				
				output.WriteAttribute("width","1");
				output.WriteAttribute("height","1");
			}
			else //scale
			{
				AddStyle("FILTER", "progid:DXImageTransform.Microsoft.AlphaImageLoader(src='" + ResolveClientUrl(ImageUrl) + "', sizingMethod='scale')");

				output.WriteAttribute("width",outputAttribute(Width));
				output.WriteAttribute("height",outputAttribute(Height));
			}				
			
			// render src with dummy image
			if(ViewState["ImageSpacerURL"] == null)
			{
				ViewState["ImageSpacerURL"] = "spacer.gif";
			}
			
			output.WriteAttribute("src",(string) ViewState["ImageSpacerURL"]);

		}

		private void OutputDownlevelHTML(HtmlTextWriter output)
		{
			// render appropriate non PNG element
			if (this.ImageUrl.EndsWith(".png")) // render alternate image
			{
				// With no alternate set, downlevel browsers still get the PNG itself.
				if( AlternateImageURL == null)
				{
					output.WriteAttribute("src",ResolveClientUrl(this.ImageUrl));
				}
				else
				{
					output.WriteAttribute("src",ResolveClientUrl(AlternateImageURL));
				}
			}
			else // just render the image
			{
				output.WriteAttribute("src",ResolveClientUrl(this.ImageUrl));
			}
		
			if(this.BorderWidth != Unit.Empty)
			{
				output.WriteAttribute("border",this.BorderWidth.ToString());
			}

			OutputDimensions(output);

			RenderAdditionalStyles(output);
			
		}

		private void RenderBorderBackground(HtmlTextWriter output)
		{
			 // Render border styles using CSS
			if(BorderStyle != BorderStyle.NotSet) 
			{
				AddStyle("border-style",BorderStyle.ToString());
			}
			if(!BorderColor.IsEmpty)
			{
				AddStyle("border-color",ColorTranslator.ToHtml(BorderColor));
			}
			if(!BorderWidth.IsEmpty)
			{
				AddStyle("border-width",BorderWidth.ToString());
			}
		
			if(!BackColor.IsEmpty)
			{
				AddStyle("background-color",ColorTranslator.ToHtml(BackColor));
			}
		}

		private void RenderAdditionalStyles(HtmlTextWriter output)
		{
			// render any other styles
			foreach(string key in Style.Keys) 
			{
				AddStyle(key,Style[key]);
			}			
		}

		private void OutputDimensions(HtmlTextWriter output)
		{
			if(Width != System.Web.UI.WebControls.Unit.Empty)
			{
				output.WriteAttribute("width",outputAttribute(Width));
			}
			if(Height != System.Web.UI.WebControls.Unit.Empty)
			{
				output.WriteAttribute("height",outputAttribute(Height));
			}
		}

		private string outputAttribute(Unit Size)
		{
			string retval;

			// Percentages keep their sign and other units lose theirs. Unit.Pixel(120) gives "120"
			// and Unit.Percentage(50) gives "50%".
			if(Size.Type == UnitType.Percentage)
			{
				retval = Size.ToString();
			}
			else
			{
				retval = Size.Value.ToString();
			}

			return retval;
		}

		private void RenderBasicAttributes(HtmlTextWriter output)
		{
			//outputs id,class,alt,align and longdesc for an <img> element
			
			// the id
			output.WriteAttribute("id",this.ID);

			// the class
			if(CssClass != "")
			{
				output.WriteAttribute("class", CssClass);
			}

			// the alt text
			output.WriteAttribute("alt",AlternateText);

			// alignment
			if(ImageAlign != ImageAlign.NotSet)
			{
				output.WriteAttribute("align",Enum.Format(typeof(ImageAlign), ImageAlign, "g"));
			}

			// longdesc
			if(DescriptionUrl != "")
			{
				output.WriteAttribute("longdesc", DescriptionUrl);
			}

			// title
			if(ToolTip != "")
			{
				output.WriteAttribute("title",ToolTip);
			}

			// and any other attributes
			foreach(string key in Attributes.Keys) 
			{
				// don't render style - we're going to render our own
				if(key != "style")
				{
					output.WriteAttribute(key, Attributes[key]);
				}
			}

		
		}

		private PngSupport getBrowserType()
		{
			//called at start of load to check if browser
			//supports transparent pngs 

			//get information about the client's browser
			HttpBrowserCapabilities browser = Context.Request.Browser; 
			PngSupport retVal = PngSupport.Supported;

			try
			{
				// Version "5.5" gives major 5 and minor 5, which needs the filter. "5.01" gives
				// minor 1, which is NotSupported. A part that is not a number makes int.Parse
				// throw, and the result stays Supported with the author's alt text kept.
				string[] versionParts = browser.Version.Split('.');

				int BrowserMajor = 0;
				int BrowserMinor = 0;

				if (versionParts.Length > 0)
				{
					BrowserMajor = int.Parse(versionParts[0]);
				}
					
				if (versionParts.Length > 1)
				{
					BrowserMinor = int.Parse(versionParts[1]);
				}

				//compares browser type and version info and sets pngSupport
				if (browser.Browser.ToLower() == "ie")
				{
					if (BrowserMajor >= 7) //IE 7 and later
					{
						retVal = PngSupport.Supported;
					}
					else if ((BrowserMajor == 5 & BrowserMinor >= 5) | (BrowserMajor == 6))
					{
						retVal = PngSupport.RequiresFilter;
					}
					else
					{
						retVal = PngSupport.NotSupported;
					}
				}
				// This check runs apart from the IE branch and uses the framework's own major
				// version rather than the parsed one.
				if (browser.Browser.ToLower() == "netscape" & browser.MajorVersion <= 4) //netscape 4.0 is bad
				{
					retVal = PngSupport.NotSupported;
				}
			}
		catch(Exception)
		{
		}
			return retVal;
		}

		public void setBrowserType(PngSupport typeCode)
		{
			//called by designer to show the standard display in VS .NET
			pngSupport = typeCode;
		}
		#endregion
	
		#region "designer"
		
		private void AddStyle(string name, string val)
		{
			styles.Append(name).Append(":").Append(val).Append(";");
		}
		#endregion
	}
	#region "designer"
	public class PNGImageDesigner:ControlDesigner
	{
	
		public override string GetDesignTimeHtml()
		{
		
			PNGImage image = (PNGImage)Component;
			if (image != null)
			{
				// Forces the plain image so the designer preview never shows the filter or the
				// spacer.
				image.setBrowserType(PNGImage.PngSupport.Supported);
			}
	
			return base.GetDesignTimeHtml();
		}
	}
	#endregion
}
