using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;

namespace del.icio.us
{
	/// <summary>
	/// Represents a list of del.icio.us links.
	/// </summary>
	public class Links : CollectionBase 
	{

		#region constants

		/// <summary>
		/// Url and RssUrl are built from these roots. The "tag/" roots are for queries that name
		/// tags but no user.
		/// </summary>
		public const string RSS_ROOT   = "http://del.icio.us/rss/";
		public const string RSSTAG_ROOT= "http://del.icio.us/rss/tag/";
		public const string TAG_ROOT   = "http://del.icio.us/tag/";
		public const string URL_ROOT   = "http://del.icio.us/";

		#endregion

		#region variables

		/// <summary>
		/// Starts at int.MinValue, which GetLinks treats as below 1. Nothing is fetched until Limit
		/// is set, because only the setter clamps.
		/// </summary>
		int _limit           = int.MinValue;
		string _title        = String.Empty;
		string _link         = String.Empty;
		string _description  = String.Empty;
		string _username     = String.Empty;
		Tags _tags           = new Tags();
		/// <summary>
		/// When true, getFeed reads a local file instead of calling HttpAdapter.
		/// </summary>
		bool _test           = false;

		#endregion


		/// <summary>
		/// Initializes a new instance of the Links class.
		/// </summary>
		public Links()
		{

		}


		/// <summary>
		/// Initializes a new instance of the Links class, with the test flag set to true or false.
		/// </summary>
		/// <param name="test">When true, loads the feed from a local file named after the username followed by "rss.xml" instead of the network.</param>
		public Links(bool test)
		{
			_test = test;
		}


		/// <summary>
		/// Gets or sets the tags that will be used to query for Links.
		/// </summary>
		public Tags LinksTags 
		{ 
			get 
			{
				return _tags;
			}
			set 
			{
				_tags = value; 
			} 
		}


		/// <summary>
		/// Gets or sets the title of the link collection.
		/// </summary>
		public string Title 
		{ 
			get 
			{
				return _title;
			}
			set 
			{
				_title = value; 
			} 
		}


		/// <summary>
		/// Gets or sets the overall link of the collection.
		/// </summary>
		public string Link 
		{ 
			get 
			{
				return _link;
			}
			set 
			{
				_link = value; 
			} 
		}
        

		/// <summary>
		/// Gets or sets the count limit. The upper limit is 100, the lower, 0.
		/// </summary>
		public int Limit 
		{ 
			get 
			{
				return _limit;
			}
			set 
			{
				// Clamps instead of rejecting. For example, 150 is stored as 100 and -5 as 0.
				if (value < 0)
					_limit = 0;
				else if (value > 100)
					_limit = 100;
				else
					_limit = value;
			} 
		}


		/// <summary>
		/// Gets or sets the description of the link collection.
		/// </summary>
		public string Description 
		{ 
			get 
			{
				return _description;
			}
			set 
			{
				_description = value; 
			} 
		}


		/// <summary>
		/// Gets or sets the del.icio.us username.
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
		/// Gets the comma-delimited string of tags currently assigned to the collection.
		/// </summary>
		public string TagString
		{
			get
			{
				return _tags.TagString;
			}
		}

		/// <summary>
		/// Gets the url of the RSS feed for the current collection.
		/// </summary>
		public string RssUrl
		{
			get 
			{
				StringBuilder sb = new StringBuilder();

				sb.Append(RSS_ROOT);

				if (_username != String.Empty)
					sb.Append(_username + "/");
				
				if (_tags.Count > 0)
				{
					if (_username == String.Empty)
						sb.Append("tag/");

					foreach (Tag t in _tags)
					{
						sb.Append(t.Name);
						sb.Append("+");
					}

					// Replaces the trailing '+' with the closing '/'. This is only reached when at
					// least one tag was appended.
					sb.Remove(sb.Length-1,1);
					sb.Append("/");
				}

				return sb.ToString();
			}
		}

		/// <summary>
		/// Gets the url of the current collection.
		/// </summary>
		public string Url
		{
			get 
			{
				StringBuilder sb = new StringBuilder();

				// Same layout as RssUrl, starting from URL_ROOT.
				sb.Append(URL_ROOT);

				if (_username != String.Empty)
					sb.Append(_username + "/");

				if (_tags.Count > 0)
				{
					if (_username == String.Empty)
						sb.Append("tag/");

					foreach (Tag t in _tags)
					{
						sb.Append(t.Name);
						sb.Append("+");
					}

					sb.Remove(sb.Length-1,1);
					sb.Append("/");
				}

				return sb.ToString();
			}
		}




		/// <summary>
		/// Returns the document obtained from the current RssUrl.
		/// </summary>
		/// <returns>A per-user or per-tag del.icio.us feed.</returns>
		private XmlDocument getFeed()
		{
			XmlDocument doc = new XmlDocument();

			if (_test)
			{
				// The file name is the username followed by "rss.xml", or just "rss.xml" with no
				// username. It is resolved against the working directory.
				string filename = String.Empty;

				if (_username != String.Empty)
					filename = _username;

				using (FileStream stream = new FileStream(filename + "rss.xml",FileMode.Open,FileAccess.Read))
					doc.Load(stream);
				return doc;
			}
			else
			{
				doc.LoadXml(HttpAdapter.GetRemoteData(RssUrl));
				return doc;
			}
		}


		/// <summary>
		/// Adds a comma-delimited list of tags to the current list.
		/// </summary>
		/// <param name="tags">A comma-delimited list of tags.</param>
		public void AddTags(string tags)
		{
			if (tags != String.Empty)
			{
				string[] arrTags = tags.Split(',');

				foreach (string strTag in arrTags)
					LinksTags.Add(new Tag(strTag,_username));
			}
		}


		/// <summary>
		/// Stores del.icio.us links, based on the query specified by the properties of the current instance of Links.
		/// </summary>
		public void GetLinks()
		{
			// The list is cleared before the limit check, so Limit below 1 leaves an empty
			// collection. Title, Link and Description keep their earlier values.
			List.Clear();

			if (Limit < 1)
				return;

			XmlDocument doc                = getFeed();
			XmlNamespaceManager nm         = null;
			XmlNodeList nListItems         = null;
			XmlNodeList nListTopics        = null;

			Link c                         = null;

			nm = XmlHelper.GetNamespaces(doc);

			// SelectSingleNode returns null when a channel element is absent, so a feed lacking
			// title, link or description throws here.
			Title        = doc.SelectSingleNode("/rdf:RDF/def:channel/def:title",nm).InnerText;
			Link         = doc.SelectSingleNode("/rdf:RDF/def:channel/def:link",nm).InnerText;
			Description  = doc.SelectSingleNode("/rdf:RDF/def:channel/def:description",nm).InnerText;
			nListItems   = doc.SelectNodes("/rdf:RDF/def:item",nm);

			// XPath positions start at 1 but XmlNodeList indexes start at 0, hence the count - 1
			// lookups below.
			for (int count = 1; count <= Limit; count++) // sort begins at XPath index 1, woot!
			{
				string[] strArray = null;

				//stop when no more items are listed.
				if (nListItems[count - 1] == null)
					return;

				c               = new Link();
				c.Creator       = XmlHelper.XPathNode("/rdf:RDF/def:item[" + count.ToString() + "]/dc:creator",doc,nm);
				c.Subject       = XmlHelper.XPathNode("/rdf:RDF/def:item[" + count.ToString() + "]/def:description",doc,nm);
				c.Title         = XmlHelper.XPathNode("/rdf:RDF/def:item[" + count.ToString() + "]/def:title",doc,nm);
				c.Url           = XmlHelper.XPathNode("/rdf:RDF/def:item[" + count.ToString() + "]/def:link",doc,nm);

				// The expression is absolute, so it is evaluated from the document root; the
				// [count] predicate selects the item.
				nListTopics     = nListItems[count - 1].SelectNodes("/rdf:RDF/def:item["+count.ToString()+"]/taxo:topics/rdf:Bag/rdf:li",nm);

				// if we have one or more tags assigned to a particular item
				if (nListTopics.Count > 0)
				{
					// create a string array
					strArray = new string[nListTopics.Count];

					int n,lPos,iLen;
					string strTag;

					//assign the URL of each assigned tag to the array
					for (n = 1; n <= nListTopics.Count; n++)
						strArray[n-1] = XmlHelper.XPathNode("/rdf:RDF/def:item["+count.ToString()+"]/taxo:topics/rdf:Bag/rdf:li["+n.ToString()+"]/@resource",doc,nm);

					// for each URL, retrieve the last part of the string, 
					// which corresponds with the tag's name. Add the name
					// to the link's LinkTags collection.
					foreach (string nextURL in strArray)
					{
						// The tag name is the text after the last '/'. For example, ".../tag/css"
						// gives "css". With no '/', lPos is -1 and the whole string is kept.
						lPos    = nextURL.LastIndexOf("/");
						iLen    = nextURL.Length;
						strTag  = nextURL.Substring(lPos+1,iLen-(lPos+1));

						// Tags read from a feed carry no username, so their Url points at the
						// site-wide tag page.
						c.LinkTags.Add(new Tag(strTag));
					}
				}

				//add the link to the list
				List.Add(c);
			}
		}
        

        /// <summary>
        /// Gets or sets the item at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        public Link this[int index]
		{
			get { return (Link) List[index]; } 
			set { List[index] = value; } 
		}


        /// <summary>
        /// Adds a del.icio.us link to the collection.
        /// </summary>
        /// <param name="item">Link to be added to the collection.</param>
		public void Add(Link item) 
		{ 
			List.Add(item); 
		}

        /// <summary>
        /// Removes a del.icio.us link from the collection.
        /// </summary>
        /// <param name="item">Link to be removed from the collection.</param>
		public void Remove(Link item) 
		{ 
			List.Remove(item); 
		}

	}
}
