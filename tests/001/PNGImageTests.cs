/*
 * Checks the img tag that PNGImage and PNGImageOld write through PageHost for a given browser name
 * and version. Depending on the case, src is the PNG itself, a spacer image whose style carries an
 * AlphaImageLoader filter, or the alternate GIF. Each test builds a control and renders it with a
 * browser string. It then compares the whole tag or reads single attributes with PageHost.Attr.
 * The Theory cases run the same checks on both classes, which shows that they choose the same
 * output.
 */
using System.Drawing;
using System.Web.UI.WebControls;
using Xunit;
using Image = System.Web.UI.WebControls.Image;

namespace Belrimex.WebControls.Tests
{
	public class PNGImageTests
	{
		/// <summary>
		/// The prefix stops before the sizingMethod value so each test can append 'scale' for sized
		/// controls or 'image' for unsized ones.
		/// </summary>
		const string Filter = "FILTER:progid:DXImageTransform.Microsoft.AlphaImageLoader(src='logo.png', sizingMethod=";

		/// <summary>
		/// Returns a new control on every call because the tests change the one they get; the size
		/// and border make the width, height and border writing visible in each branch.
		/// </summary>
		static PNGImage Logo()
		{
			return new PNGImage { ID = "logo", ImageUrl = "logo.png", AlternateImageURL = "logo.gif", Width = 120, Height = 60, BorderWidth = 2 };
		}

		/// <summary>PNGImage or PNGImageOld, unsized, with the spacer set where one is given.</summary>
		static Image Unsized(bool old, string imageUrl, string spacer)
		{
			// Returning the base Image type lets one Theory drive both classes through a bool.
			if (old)
				return new PNGImageOld { ImageUrl = imageUrl, AlternateImageURL = "logo.gif", ImageSpacerURL = spacer };
			return new PNGImage { ImageUrl = imageUrl, AlternateImageURL = "logo.gif", ImageSpacerURL = spacer };
		}

		[Fact]
		public void PNGImage_InAPage_WritesTheTagThatSuitsTheBrowser()
		{
			PNGImage image = Logo();
			image.CssClass = "framed";
			image.AlternateText = "Logo";
			image.ImageAlign = ImageAlign.Left;
			image.DescriptionUrl = "about.html";
			image.ToolTip = "Our logo";
			image.BorderStyle = BorderStyle.Solid;
			image.BackColor = Color.Red;
			image.Attributes["data-role"] = "brand";
			image.Attributes["style"] = "margin:3px";
			// In the plain PNG case, style merges BorderStyle, BorderWidth, BackColor and then the
			// style attribute in that order. The data-role attribute is written before src.
			Assert.Equal("<img ID=\"logo\" Class=\"framed\" Alt=\"Logo\" Align=\"Left\" longdesc=\"about.html\" title=\"Our logo\" data-role=\"brand\""
				+ " src=\"logo.png\" Width=\"120\" Height=\"60\" style=\"border-style:Solid;border-width:2px;background-color:Red;margin:3px;\">",
				PageHost.ImgTag(image, "Firefox", "120.0"));

			// In the filter case, the spacer takes src and the sizes gain px. The border moves
			// into style ahead of the filter, which uses 'scale' because Width and Height are set.
			Assert.Equal("<img ID=\"logo\" Alt=\"\" Width=\"120px\" Height=\"60px\" src=\"spacer.gif\" style=\"border-width:2px;" + Filter + "'scale');\">",
				PageHost.ImgTag(Logo(), "IE", "6.0"));

			// At 5.01 the alternate GIF takes src, and the border width is written as a Border
			// attribute instead of in style.
			Assert.Equal("<img ID=\"logo\" Alt=\"\" src=\"logo.gif\" Border=\"2px\" Width=\"120\" Height=\"60\">",
				PageHost.ImgTag(Logo(), "IE", "5.01"));

			image = Logo();
			// The app-relative ~/ prefix is resolved, and in this host it comes out as plain
			// logo.png.
			image.ImageUrl = "~/logo.png";
			Assert.Equal("logo.png", PageHost.Attr(PageHost.ImgTag(image, "Firefox", "120.0"), "src"));
		}

		[Fact]
		public void PNGImageOld_InAPage_WritesTheTagThatSuitsTheBrowser()
		{
			var image = new PNGImageOld { ImageUrl = "logo.png", AlternateImageURL = "logo.gif", Width = 120, Height = 60, BorderStyle = BorderStyle.Solid };
			string tag = PageHost.ImgTag(image, "Firefox", "120.0");
			Assert.Equal("logo.png", PageHost.Attr(tag, "src"));
			Assert.Contains("border-style:Solid", PageHost.Attr(tag, "style"));

			// No AlternateImageURL is set, which shows that the filter branch does not need one.
			tag = PageHost.ImgTag(new PNGImageOld { ImageUrl = "logo.png", Width = 120, Height = 60 }, "IE", "6.0");
			Assert.Equal("spacer.gif", PageHost.Attr(tag, "src"));
			Assert.StartsWith(Filter + "'scale');", PageHost.Attr(tag, "style"));

			tag = PageHost.ImgTag(new PNGImageOld { ImageUrl = "logo.png", AlternateImageURL = "logo.gif" }, "IE", "5.01");
			Assert.Equal("logo.gif", PageHost.Attr(tag, "src"));

			Assert.Equal("logo.png", PageHost.Attr(PageHost.ImgTag(new PNGImageOld { ImageUrl = "~/logo.png" }, "Firefox", "120.0"), "src"));
		}

		[Theory]
		[InlineData(false, "IE", "5.5", "spacer.gif")]
		[InlineData(false, "Netscape", "4.78", "logo.gif")]
		[InlineData(false, "Netscape", "7.1", "logo.png")]
		[InlineData(true, "IE", "5.5", "spacer.gif")]
		[InlineData(true, "Netscape", "4.78", "logo.gif")]
		[InlineData(true, "Netscape", "7.1", "logo.png")]
		public void BrowserAndVersion_ChooseTheOutput(bool old, string browser, string version, string src)
		{
			Assert.Equal(src, PageHost.Attr(PageHost.ImgTag(Unsized(old, "logo.png", null), browser, version), "src"));
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void Filter_TakesImageSpacerURL_AndTheImageSizeWhenUnsized(bool old)
		{
			// With no Width or Height, the spacer is written at 1 by 1 and the filter switches to
			// 'image' so that it takes the PNG's own size; the given ImageSpacerURL replaces
			// spacer.gif.
			string tag = PageHost.ImgTag(Unsized(old, "logo.png", "img/blank.gif"), "IE", "6.0");
			Assert.Equal("img/blank.gif", PageHost.Attr(tag, "src"));
			Assert.Equal("1", PageHost.Attr(tag, "width"));
			Assert.Equal("1", PageHost.Attr(tag, "height"));
			Assert.StartsWith(Filter + "'image');", PageHost.Attr(tag, "style"));
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void NonPngImageUrl_InIE_IsWrittenWithoutTheFilter(bool old)
		{
			// Only a .png ImageUrl gets the filter, so a .jpg at 6.0 is written unchanged.
			string tag = PageHost.ImgTag(Unsized(old, "logo.jpg", null), "IE", "6.0");
			Assert.Equal("logo.jpg", PageHost.Attr(tag, "src"));
			Assert.DoesNotContain("FILTER", tag);
		}
	}
}
