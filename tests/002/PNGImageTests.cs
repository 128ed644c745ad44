/*
 * Checks the lower-case, self-closing img tag that PNGImage writes through PageHost. Whole tags
 * are compared for the plain, filter and alternate cases. Single attributes are checked for
 * version thresholds, percentage sizes and a version string that cannot be parsed.
 */
using System.Web.UI.WebControls;
using Xunit;

namespace Belrimex.WebControls.Tests
{
	public class PNGImageTests
	{
		const string Filter = "FILTER:progid:DXImageTransform.Microsoft.AlphaImageLoader(src='logo.png', sizingMethod=";

		static PNGImage Logo()
		{
			return new PNGImage { ID = "logo", ImageUrl = "logo.png", AlternateImageURL = "logo.gif", Width = 120, Height = 60 };
		}

		[Fact]
		public void PNGImage_InAPage_WritesTheTagForEachPngSupport()
		{
			PNGImage image = Logo();
			image.AlternateText = "Logo";
			image.Attributes["style"] = "margin:3px";
			// A trailing semicolon is added to the style value.
			Assert.Equal("<img id=\"logo\" alt=\"Logo\" src=\"logo.png\" width=\"120\" height=\"60\" style=\"margin:3px;\" />",
				PageHost.ImgTag(image, "Firefox", "120.0"));

			// Here width and height are unitless and written before src; alt is written empty when
			// AlternateText is unset.
			Assert.Equal("<img id=\"logo\" alt=\"\" width=\"120\" height=\"60\" src=\"spacer.gif\" style=\"" + Filter + "'scale');\" />",
				PageHost.ImgTag(Logo(), "IE", "6.0"));

			Assert.Equal("<img id=\"logo\" alt=\"\" src=\"logo.gif\" width=\"120\" height=\"60\" />",
				PageHost.ImgTag(Logo(), "IE", "5.01"));

			image = Logo();
			image.ImageUrl = "~/logo.png";
			Assert.Equal("logo.png", PageHost.Attr(PageHost.ImgTag(image, "Firefox", "120.0"), "src"));
		}

		[Theory]
		[InlineData("IE", "5.5", "spacer.gif")]
		[InlineData("IE", "7.0", "logo.png")]
		[InlineData("Netscape", "4.78", "logo.gif")]
		public void BrowserAndVersion_ChooseTheOutput(string browser, string version, string src)
		{
			Assert.Equal(src, PageHost.Attr(PageHost.ImgTag(Logo(), browser, version), "src"));
		}

		[Fact]
		public void Filter_TakesImageSpacerURL_AndTheImageSizeWhenUnsized()
		{
			var image = new PNGImage { ID = "logo", ImageUrl = "logo.png", ImageSpacerURL = "img/blank.gif" };
			// An unsized control yields a 1 by 1 spacer and the 'image' sizing method.
			Assert.Equal("<img id=\"logo\" alt=\"\" width=\"1\" height=\"1\" src=\"img/blank.gif\" style=\"" + Filter + "'image');\" />",
				PageHost.ImgTag(image, "IE", "6.0"));
		}

		[Fact]
		public void NonPngImageUrl_InIE_IsWrittenWithoutTheFilter()
		{
			Assert.Equal("<img id=\"logo\" alt=\"\" src=\"logo.jpg\" />", PageHost.ImgTag(new PNGImage { ID = "logo", ImageUrl = "logo.jpg" }, "IE", "6.0"));
		}

		[Fact]
		public void Downlevel_WithoutAlternateImageURL_GetsThePng()
		{
			// Without AlternateImageURL, the downlevel branch falls back to the PNG.
			Assert.Equal("logo.png", PageHost.Attr(PageHost.ImgTag(new PNGImage { ImageUrl = "logo.png" }, "IE", "5.01"), "src"));
		}

		[Fact]
		public void PercentSizes_KeepTheirSign_InPlainAndFilterOutput()
		{
			// 7.0 takes the plain branch and 6.0 the filter branch, so the percent sign is checked
			// in both.
			foreach (string version in new[] { "7.0", "6.0" })
			{
				var image = new PNGImage { ImageUrl = "logo.png", Width = Unit.Percentage(50), Height = Unit.Percentage(25) };
				string tag = PageHost.ImgTag(image, "IE", version);
				Assert.Equal("50%", PageHost.Attr(tag, "width"));
				Assert.Equal("25%", PageHost.Attr(tag, "height"));
			}
		}

		[Fact]
		public void UnparsableVersion_IsSupported_AndKeepsTheAlt()
		{
			// x.y cannot be parsed as a version, yet the PNG is written directly and the alt text
			// is kept.
			string tag = PageHost.ImgTag(new PNGImage { ImageUrl = "logo.png", AlternateText = "Logo" }, "IE", "x.y");
			Assert.Equal("logo.png", PageHost.Attr(tag, "src"));
			Assert.Equal("Logo", PageHost.Attr(tag, "alt"));
		}
	}
}
