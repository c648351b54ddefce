/*
 * Checks the library's jobs that need no server: the site and RSS URLs built from a username and
 * comma-separated tags, turning tag text into tag objects and back, HTML link lists with escaped
 * tag names, the day format for dates, and reading a feed from a Links built with true. Each test
 * builds its own objects, so no state passes between tests.
 */
using System;
using Xunit;

namespace del.icio.us.Tests
{
	/// <summary>
	/// The jobs that need no server: URLs, tag text, HTML links, dates and a local feed.
	/// </summary>
	public class LibraryTests
	{
		[Theory]
		[InlineData("joe", "", "http://del.icio.us/joe/", "http://del.icio.us/rss/joe/")]
		[InlineData("", "css,xml", "http://del.icio.us/tag/css+xml/", "http://del.icio.us/rss/tag/css+xml/")]
		[InlineData("joe", "css,xml", "http://del.icio.us/joe/css+xml/", "http://del.icio.us/rss/joe/css+xml/")]
		[InlineData("", "", "http://del.icio.us/", "http://del.icio.us/rss/")]
		public void LinksUrlsFollowTheQuery(string username, string tags, string url, string rssUrl)
		{
			Links links = new Links();
			links.Username = username;
			links.AddTags(tags);

			Assert.Equal(url, links.Url);
			Assert.Equal(rssUrl, links.RssUrl);
		}

		[Fact]
		public void TagsAndTagUrlsAreSiteWideOrPerUser()
		{
			Assert.Equal("http://del.icio.us/tag/css+xml/", new Tags("css,xml").Url);
			Assert.Equal("http://del.icio.us/rss/tag/css+xml/", new Tags("css,xml").RssUrl);
			Assert.Equal("http://del.icio.us/joe/css+xml/", new Tags("css,xml", "joe").Url);
			Assert.Equal("http://del.icio.us/rss/joe/css+xml/", new Tags("css,xml", "joe").RssUrl);

			Assert.Equal("http://del.icio.us/tag/css/", new Tag("css").Url);
			Assert.Equal("http://del.icio.us/rss/tag/css/", new Tag("css").RssUrl);
			Assert.Equal("http://del.icio.us/joe/css/", new Tag("css", "joe").Url);
			Assert.Equal("http://del.icio.us/rss/joe/css/", new Tag("css", "joe").RssUrl);
		}

		[Fact]
		public void TagTextBecomesTagsAndBack()
		{
			// "a, b" still yields the name "b" and the TagString "a,b", so the space after the
			// comma is dropped on the way in and not written back out.
			Tags tags = new Tags("a, b");
			Assert.Equal(2, tags.Count);
			Assert.Equal("b", tags[1].Name);
			Assert.Equal("a,b", tags.TagString);

			Tags userTags = new Tags("a,b", "joe");
			Assert.Equal("joe", userTags[0].Username);
			Assert.Equal("http://del.icio.us/joe/b/", userTags[1].Url);

			Link link = new Link();
			link.AddTags("css,xml");
			Assert.Equal("css,xml", link.TagString);

			Links links = new Links();
			links.Username = "joe";
			links.AddTags("css,xml");
			Assert.Equal("css,xml", links.TagString);
			Assert.Equal("joe", links.LinksTags[0].Username);

			// An empty tag string gives no tags, and adding one to a Link or Links keeps the two
			// tags already there.
			Assert.Empty(new Tags(String.Empty));
			link.AddTags(String.Empty);
			links.AddTags(String.Empty);
			Assert.Equal(2, link.LinkTags.Count);
			Assert.Equal(2, links.LinksTags.Count);
		}

		[Fact]
		public void HtmlLinkListEncodesAndTargets()
		{
			// The apostrophe becomes &#39; and the ampersand becomes &amp;, in the href and in the
			// link text alike. With an empty target, the target attribute is left out altogether.
			Tags tags = new Tags("it's,a&b");

			Assert.Equal("<a href='http://del.icio.us/tag/it&#39;s/' target='_blank'>it&#39;s</a>"
				+ "<a href='http://del.icio.us/tag/a&amp;b/' target='_blank'>a&amp;b</a>", tags.HTMLLinkList("_blank"));
			Assert.Equal("<a href='http://del.icio.us/tag/it&#39;s/'>it&#39;s</a>"
				+ "<a href='http://del.icio.us/tag/a&amp;b/'>a&amp;b</a>", tags.HTMLLinkList(String.Empty));
		}

		[Fact]
		public void DelDateIsYearMonthDay()
		{
			// The time of day is dropped, so 22:10 on 5 March 2005 gives "2005-03-05".
			Assert.Equal("2005-03-05", delHelper.getDelDate(new DateTime(2005, 3, 5, 22, 10, 0)));
		}

		[Fact]
		public void LocalFeedIsReadUpToTheLimit()
		{
			// Limit caps the items read from joe's three. A limit of 10 gives all three, 2 gives
			// two, and 0 gives none. Each GetLinks replaces the earlier items rather than adding
			// to them, and an item with no tags gives an empty TagString.
			Links links = new Links(true);
			links.Username = "joe";
			links.Limit = 10;
			links.GetLinks();

			Assert.Equal("del.icio.us/joe", links.Title);
			Assert.Equal("http://del.icio.us/joe", links.Link);
			Assert.Equal("links for joe", links.Description);
			Assert.Equal(3, links.Count);
			Assert.Equal("CSS guide", links[0].Title);
			Assert.Equal("http://example.com/css", links[0].Url);
			Assert.Equal("Styling pages", links[0].Subject);
			Assert.Equal("joe", links[0].Creator);
			Assert.Equal("css,web", links[0].TagString);
			Assert.Equal(String.Empty, links[1].TagString);
			Assert.Equal("xml", links[2].TagString);

			links.Limit = 2;
			links.GetLinks();
			Assert.Equal(2, links.Count);

			links.Limit = 0;
			links.GetLinks();
			Assert.Empty(links);
		}
	}
}
