using System;
using System.Collections;
using System.Text;

namespace del.icio.us
{
	/// <summary>
	/// Represents a list of tags.
	/// </summary>
	public class Tags : CollectionBase 
	{

		#region variables

		/// <summary>
		/// An empty username makes Url and RssUrl use the site-wide tag path instead of a per-user
		/// path.
		/// </summary>
		string _username = String.Empty;

		#endregion


		/// <summary>
		/// Initializes a new instance of the Tags class.
		/// </summary>
		public Tags()
		{
		}


		/// <summary>
		/// Initializes a new instance of the Tags class.
		/// </summary>
		/// <param name="tags">A comma-delimited list of tags.</param>
		public Tags(string tags)
		{
			AddTags(tags);
		}


		/// <summary>
		/// Initializes a new instance of the Tags class.
		/// </summary>
		/// <param name="tags">A comma-delimited list of tags.</param>
		/// <param name="username">The parent username.</param>
		public Tags(string tags, string username)
		{
			// Each tag gets the username so its own Url is per-user; the collection's Username is
			// then set for the collection-level Url and RssUrl.
			AddTags(tags,username);
			Username = username;
		}


		/// <summary>
		/// Gets or sets the username.
		/// </summary>
		public string Username
		{
			get
			{
				return _username;
			}
			set
			{
				_username = value;
			}
		}


		/// <summary>
		/// Returns the URL to this collection of tags.
		/// </summary>
		public string Url
		{
			get
			{
				if (_username == String.Empty)
					return "http://del.icio.us/tag/" + getTagUrl() + "/";
				else
					return "http://del.icio.us/" + _username + "/" + getTagUrl() + "/";
			}
		}


		/// <summary>
		/// Returns the URL to this collection of tags, in RSS.
		/// </summary>
		public string RssUrl
		{
			get
			{
				if (_username == String.Empty)
					return "http://del.icio.us/rss/tag/" + getTagUrl() + "/";
				else
					return "http://del.icio.us/rss/" + _username + "/" + getTagUrl() + "/";
			}
		}

		/// <summary>
		/// Returns a comma-delimited string of tag names.
		/// </summary>
		public string TagString
		{
			get
			{
				// Derived from the URL form by swapping every '+' for ','. For example, "a+b"
				// becomes "a,b".
				return getTagUrl().Replace("+",",");
			}
		}


		/// <summary>
		/// Returns a URL-friendly string of all tags in this collection.
		/// </summary>
		/// <returns>A URL-friendly string of all tags in this collection.</returns>
		private string getTagUrl()
		{
			// An empty collection returns early, because the trailing-separator removal below
			// needs at least one character.
			if (List.Count < 1)
				return String.Empty;
			else
			{
				StringBuilder sb = new StringBuilder();

				foreach (Tag t in List)
				{
					sb.Append(t.Name);
					sb.Append("+");
				}

				// Drops the '+' appended after the last name. This is only reached with at least
				// one tag.
				sb.Remove(sb.Length-1,1);
				
				return sb.ToString();
			}
		}


		/// <summary>
		/// Adds a comma-delimited list of tags to the current list.
		/// </summary>
		/// <param name="tags">A comma-delimited list of tags.</param>
		public void AddTags(string tags, string username)
		{
			// A null list passes this check and throws on Split. Every comma-separated piece
			// becomes a tag, so "a,,b" adds three tags, the middle one with an empty name.
			if (tags != String.Empty)
			{
				string[] arrTags = tags.Split(',');

				foreach (string strTag in arrTags)
					List.Add(new Tag(strTag,username));
			}
		}


		/// <summary>
		/// Adds a comma-delimited list of tags to the current list.
		/// </summary>
		/// <param name="tags">A comma-delimited list of tags.</param>
		public void AddTags(string tags)
		{
			AddTags(tags,String.Empty);
		}


		/// <summary>
		/// Returns the tag list as a series of links.
		/// </summary>
		/// <param name="target">The anchor's target.</param>
		/// <returns>A series of links.</returns>
		public string HTMLLinkList(string target)
		{
			StringBuilder sb = new StringBuilder();

			foreach(Tag t in List)
			{
				// Both attributes are single-quoted, so every value written is passed through
				// htmlEncode.
				sb.Append("<a href='" + htmlEncode(t.Url) + "'");

				// The target attribute is omitted when it is null or empty.
				if (target != null && target != String.Empty)
					sb.Append(" target='" + htmlEncode(target) + "'");

				sb.Append(">" + htmlEncode(t.Name) + "</a>");
			}

			return sb.ToString();
		}


		/// <summary>
		/// Encodes text for use in HTML content and quoted attribute values.
		/// </summary>
		/// <param name="value">The text to encode.</param>
		/// <returns>The encoded text.</returns>
		private static string htmlEncode(string value)
		{
			// Null encodes to an empty string, so a missing name or target adds no text.
			if (value == null)
				return String.Empty;

			StringBuilder sb = new StringBuilder(value.Length);

			foreach (char ch in value)
			{
				switch (ch)
				{
					case '&': sb.Append("&amp;"); break;
					case '<': sb.Append("&lt;"); break;
					case '>': sb.Append("&gt;"); break;
					case '"': sb.Append("&quot;"); break;
					// The single quote must be encoded because HTMLLinkList delimits attributes
					// with it.
					case '\'': sb.Append("&#39;"); break;
					default: sb.Append(ch); break;
				}
			}

			return sb.ToString();
		}


        /// <summary>
        /// Gets or sets the item at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        public Tag this[int index]
        {
			get { return (Tag) List[index]; } 
			set { List[index] = value; } 
		}


        /// <summary>
        /// Adds a tag to the collection.
        /// </summary>
        /// <param name="item">A tag to add to the collection.</param>
		public void Add(Tag item) 
		{ 
			List.Add(item); 
		}


        /// <summary>
        /// Removes a tag from the collection.
        /// </summary>
        /// <param name="item">A tag to remove from the collection.</param>
		public void Remove(Tag item)
		{
			List.Remove(item); 
		}

	}
}
