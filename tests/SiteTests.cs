using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using DeliciousSite;
using Xunit;

namespace del.icio.us.Tests
{
	/// <summary>
	/// Starts the stand-in site on a free loopback port and points the library at it as its proxy,
	/// trusting the stand-in's own certificate for the https API.
	/// </summary>
	public class SiteFixture
	{
		public SiteFixture()
		{
			Site site = new Site(Path.Combine(AppContext.BaseDirectory, "testsite.xml"));
			// Port 0 lets the system pick a free port, and Start returns the one it got.
			int port = site.Start(0);
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
			ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
				errors == SslPolicyErrors.None || certificate.GetCertHashString() == site.Certificate.GetCertHashString();
		}
	}


	/// <summary>
	/// The networked jobs, through the stand-in site.
	/// </summary>
	public class SiteTests : IClassFixture<SiteFixture>
	{
		private static string show(Hashtable h)
		{
			// Ordinal key order makes the text independent of the Hashtable's own order.
			return String.Join(",", h.Keys.Cast<string>().OrderBy(k => k, StringComparer.Ordinal).Select(k => k + "=" + h[k]));
		}


		[Fact]
		public void FeedGivesTheUsersLinksWithTheTag()
		{
			Links links = new Links();
			links.Username = "joe";
			links.AddTags("css");
			links.Limit = 10;
			links.GetLinks();

			// Two of joe's posts carry css, and the feed lists them newest first.
			Assert.Equal("del.icio.us/joe/css", links.Title);
			Assert.Equal(2, links.Count);
			Assert.Equal("CSS tricks", links[0].Title);
			Assert.Equal("http://example.com/tricks", links[0].Url);
			Assert.Equal("css", links[0].TagString);
			Assert.Equal("CSS guide", links[1].Title);
			Assert.Equal("css,web", links[1].TagString);
		}


		[Fact]
		public void TagsByUserCountThatUsersPostsOnly()
		{
			Assert.Equal("css=2,web=1,xml=1", show(new ApiAdapter("joe", "secret").GetTagsByUser()));

			Assert.Throws<WebException>(() => new ApiAdapter("joe", "wrong").GetTagsByUser());
			Assert.Throws<ArgumentNullException>(() => new ApiAdapter(String.Empty, "secret").GetTagsByUser());
			Assert.Throws<ArgumentNullException>(() => new ApiAdapter("joe", String.Empty).GetTagsByUser());
		}


		[Fact]
		public void PostCountsByDateAllAndForATag()
		{
			ApiAdapter api = new ApiAdapter("joe", "secret");

			// With no tag, every post of joe's is counted per day. With "css", only posts carrying
			// that tag are counted, and null throws.
			Assert.Equal("2005-03-05=2,2005-03-07=1", show(api.GetPostCountsByDate()));
			Assert.Equal("2005-03-05=1,2005-03-07=1", show(api.GetPostCountsByDate("css")));
			Assert.Throws<ArgumentNullException>(() => api.GetPostCountsByDate(null));
		}


		[Fact]
		public void AuthenticatedCallsAreASecondApart()
		{
			ApiAdapter api = new ApiAdapter("ann", "pw");
			api.GetTagsByUser();

			// The first call has been made, so the timing covers only the second. It passes at 900
			// ms or more.
			Stopwatch watch = Stopwatch.StartNew();
			api.GetTagsByUser();

			Assert.True(watch.ElapsedMilliseconds >= 900, "second call ended after " + watch.ElapsedMilliseconds + " ms");
		}
	}
}
