using System;
using System.Collections;

namespace del.icio.us.Example
{
	/// <summary>
	/// Runs the library's jobs for a user: dotnet run --project example -- USER PASSWORD [TAGS]
	/// </summary>
	class Program
	{
		static int Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.WriteLine("usage: dotnet run --project example -- USER PASSWORD [TAGS]");
				return 1;
			}

			string tags = args.Length > 2 ? args[2] : String.Empty;

			// The user's links, with the comma-separated tags if given.
			Links links = new Links();
			links.Username = args[0];
			links.AddTags(tags);
			links.Limit = 10;

			Console.WriteLine("Feed: " + links.RssUrl);
			links.GetLinks();
			Console.WriteLine("Title: " + links.Title);

			foreach (Link link in links)
				Console.WriteLine("  " + link.Title + " <" + link.Url + "> [" + link.TagString + "]");

			// The authenticated API: tags with counts, then posts per day.
			ApiAdapter api = new ApiAdapter(args[0], args[1]);
			string tag = links.LinksTags.Count > 0 ? links.LinksTags[0].Name : String.Empty;

			Console.WriteLine("Tags:");
			print(api.GetTagsByUser());
			Console.WriteLine("Posts per day" + (tag == String.Empty ? ":" : " tagged " + tag + ":"));
			print(api.GetPostCountsByDate(tag));

			if (tags != String.Empty)
				Console.WriteLine("HTML: " + links.LinksTags.HTMLLinkList("_blank"));

			return 0;
		}


		/// <summary>
		/// Writes each key of the table with its count, in key order.
		/// </summary>
		private static void print(Hashtable counts)
		{
			ArrayList keys = new ArrayList(counts.Keys);
			keys.Sort(StringComparer.Ordinal);

			foreach (string key in keys)
				Console.WriteLine("  " + key + ": " + counts[key]);
		}
	}
}
