using System;

namespace del.icio.us
{
	/// <summary>
	/// Represents a del.icio.us tag.
	/// </summary>
	public class Tag
	{

		#region variables

		string _name     = String.Empty;
		string _username = String.Empty;
		/// <summary>
		/// Every constructor increments this to 1, so a new tag reports a count of 1 until Count is
		/// set.
		/// </summary>
		int _count       = 0;

		#endregion
        

		/// <summary>
		/// Initializes a new instance of the Tag class.
		/// </summary>
		public Tag()
		{
			Count++;
		}
        

		/// <summary>
		/// Initializes a new instance of the Tag class and assigns the tag's name.
		/// </summary>
		/// <param name="name">The name of the new instance.</param>
		public Tag(string name)
		{
			Name = name;
			Count++;
		}


		/// <summary>
		/// Initializes a new instance of the Tag class and assigns the tag's name.
		/// </summary>
		/// <param name="name">The name of the new instance.</param>
		/// <param name="username">The parent username.</param>
		public Tag(string name, string username)
		{
			Name = name;
			Username = username;
			Count++;
		}


		/// <summary>
		/// Gets or sets the tag's occurrence count.
		/// </summary>
		public int Count 
		{ 
			get 
			{
				return _count;
			}
			set 
			{
				_count = value; 
			} 
		}


		/// <summary>
		/// Gets or sets the Tag's name.
		/// </summary>
		/// <remarks>The set accessor trims whitespace from the beginning and end of the tag name.</remarks>
		public string Name 
		{ 
			get 
			{
				return _name;
			}
			set 
			{
				// Trim throws on null, so a null name fails in every constructor. Names are stored
				// without surrounding whitespace before going into URLs.
				_name = value.Trim(); 
			} 
		}


		/// <summary>
		/// Gets or sets the Tag's username.
		/// </summary>
		public string Username 
		{ 
			get 
			{
				return _username;
			}
			set 
			{
				_username = value.Trim(); 
			} 
		}


		/// <summary>
		/// Returns the URL to the current tag.
		/// </summary>
		public string Url
		{
			get
			{
				if (_username == String.Empty)
					return "http://del.icio.us/tag/" + _name + "/";
				else
					return "http://del.icio.us/" + _username + "/" + _name + "/";
			}
		}


		/// <summary>
		/// Returns the RSS Url to the current tag.
		/// </summary>
		public string RssUrl
		{
			get
			{
				if (_username == String.Empty)
					return "http://del.icio.us/rss/tag/" + _name + "/";
				else
					return "http://del.icio.us/rss/" + _username + "/" + _name + "/";
			}
		}
	}
}
