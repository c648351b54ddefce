using System;
using System.Collections;
using System.Xml;

namespace del.icio.us
{
	/// <summary>
	/// Represents a del.icio.us lighweight api.
	/// </summary>
	public class ApiAdapter
	{

		#region variables

		string _username = String.Empty;
		string _password = String.Empty;
		/// <summary>
		/// Every request URL in this class starts with this root.
		/// </summary>
		string _apiRoot  = "https://del.icio.us/api/";

		#endregion


		/// <summary>
		/// Instantiates a new instance of the ApiAdapter class.
		/// </summary>
		/// <param name="username">The del.icio.us username.</param>
		/// <param name="password">The del.icio.us password.</param>
		public ApiAdapter(string username, string password)
		{
			Username = username;
			Password = password;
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
		/// Gets or sets the del.icio.us password.
		/// </summary>
		public string Password
		{
			get
			{
				return _password;
			}
			set
			{
				_password = value;
			}
		}


		/// <summary>
		/// Validates that the username and password variables are not null and not empty.
		/// </summary>
		/// <exception cref="System.ArgumentNullException">Thrown when the username or password are null or empty.</exception>
		private void Validate()
		{
			// Runs before any request, so nothing is sent without both credentials. Empty strings
			// are rejected like null.
			if (_username == null || _username == string.Empty)
				throw new ArgumentNullException("No username was provided");

			if (_password == null || _password == string.Empty)
				throw new ArgumentNullException("No password was provided");

		}
        
		/// <summary>
		/// Returns a list of tags and tag counts for the current username.
		/// </summary>
		public Hashtable GetTagsByUser()
		{
			Validate();

			string url                  = _apiRoot + "tags/get?" + _username; 
			XmlDocument doc             = new XmlDocument();
			XmlNodeList nList;
			Hashtable h                 = new Hashtable();

			// The username and password go with the request, separate from the query string.
			doc.LoadXml(HttpAdapter.GetRemoteData(url,_username,_password));

			nList = doc.SelectNodes("//tag");

			// Keys are tag names and values are count strings, not integers. A repeated tag makes
			// Hashtable.Add throw, and a tag element missing either attribute throws.
			if (nList.Count > 0)
				foreach(XmlNode n in nList)
					h.Add(n.SelectSingleNode("@tag").InnerXml,n.SelectSingleNode("@count").InnerXml);

			return h;
		}


		/// <summary>
		/// Returns a hashtable of per day counts for the current username
		/// </summary>
		/// <returns>A hashtable of per day counts for the current username</returns>
		public Hashtable GetPostCountsByDate()
		{
			// An empty tag means no filter.
			return GetPostCountsByDate(String.Empty);
		}


		/// <summary>
		/// Returns a hashtable of per day counts for the current username, 
		/// filtered by the specified tag
		/// </summary>
		/// <param name="tag">A tag name</param>
		/// <returns>A hashtable of per day counts for the current username</returns>
		public Hashtable GetPostCountsByDate(string tag)
		{
			// Null is rejected explicitly because only an empty string means "no tag filter".
			if (tag == null)
				throw new ArgumentNullException("Tag cannot be null");

			Validate();

			string url                  = _apiRoot + "posts/dates?"; 

			if (tag != string.Empty)
				url = url + "&tag=" + Uri.EscapeDataString(tag);

			XmlDocument doc             = new XmlDocument();
			XmlNodeList nList;
			Hashtable h                 = new Hashtable();

			doc.LoadXml(HttpAdapter.GetRemoteData(url,_username,_password));

			nList = doc.SelectNodes("//date");

			// Keys are date strings and values are count strings. A repeated date makes Add throw,
			// and a missing attribute throws.
			if (nList.Count > 0)
				foreach(XmlNode n in nList)
					h.Add(n.SelectSingleNode("@date").InnerXml,n.SelectSingleNode("@count").InnerXml);

			return h;
		}
	}
}
