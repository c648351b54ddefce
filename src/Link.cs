using System;

namespace del.icio.us
{

	/// <summary>
	/// Represents a single del.icio.us link.
	/// </summary>
	public class Link
	{
		#region variables

		string _url      = String.Empty;
		string _title    = String.Empty;
		string _creator  = String.Empty;
		string _subject  = String.Empty;
		/// <summary>
		/// Each Link starts with its own empty collection, so LinkTags.Add and TagString work
		/// without setup.
		/// </summary>
		Tags _tags       = new Tags();

		#endregion


		/// <summary>
		/// Initializes a new instance of the Link class.
		/// </summary>
		public Link()
		{
		}
		

		/// <summary>
		/// Initializes a new instance of the Link class, with the specified url, title, creator, subject and tags.
		/// </summary>
		/// <param name="url">The URL of the link.</param>
		/// <param name="title">The title of the page.</param>
		/// <param name="creator">The del.icio.us username of the person that submitted this link.</param>
		/// <param name="subject">A description of the link.</param>
		/// <param name="tags">A Tags collection associated with this link.</param>
		public Link(string url, string title, string creator, string subject, Tags tags)
		{
			Url      = url;
			Title    = title;
			Creator  = creator;
			Subject  = subject;
			// Stores the caller's collection itself, not a copy, so changes made through either
			// reference are seen by both.
			LinkTags = tags;
		}
		

		/// <summary>
		/// Initializes a new instance of the Link class, with the specified url, title, creator and subject.
		/// </summary>
		/// <param name="url">The URL of the link.</param>
		/// <param name="title">The title of the page.</param>
		/// <param name="creator">The del.icio.us username of the person that submitted this link.</param>
		/// <param name="subject">A description of the link.</param>
		public Link(string url, string title, string creator, string subject)
		{
			// Each setter trims, so a null argument throws. This constructor keeps the empty Tags
			// from the field initializer.
			Url      = url;
			Title    = title;
			Creator  = creator;
			Subject  = subject;
		}


		/// <summary>
		/// Gets or sets the url of the link.
		/// </summary>
		/// <remarks>The set accessor trims whitespace from the beginning and end of the url.</remarks>
		public string Url 
		{ 
			get 
			{
				return _url;
			}
			set 
			{
				// Trim throws on null, so a null url cannot be assigned. Surrounding whitespace
				// from feed text is removed here.
				_url = value.Trim(); 
			} 
		}


		/// <summary>
		/// Gets or sets the title of the link.
		/// </summary>
		/// <remarks>The set accessor trims whitespace from the beginning and end of the title.</remarks>
		public string Title 
		{ 
			get 
			{
				return _title;
			}
			set 
			{
				_title = value.Trim(); 
			} 
		}

		/// <summary>
		/// Gets the comma-delimited tag string associated with this link
		/// </summary>
		public string TagString
		{
			get 
			{
				// Returns an empty string when the link has no tags; otherwise the names are
				// joined by commas.
				return _tags.TagString;
			}
		}


		/// <summary>
		/// Gets or sets the creator username of the link.
		/// </summary>
		/// <remarks>The set accessor trims whitespace from the beginning and end of the name.</remarks>
		public string Creator 
		{ 
			get 
			{
				return _creator;
			}
			set 
			{
				_creator = value.Trim(); 
			} 
		}


		/// <summary>
		/// Gets or sets the description of the link.
		/// </summary>
		/// <remarks>The set accessor trims whitespace from the beginning and end of the description.</remarks>
		public string Subject 
		{ 
			get 
			{
				return _subject;
			}
			set 
			{
				_subject = value.Trim(); 
			} 
		}


		/// <summary>
		/// Gets or sets the tags associated with the current link.
		/// </summary>
		public Tags LinkTags 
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
		/// Adds a comma-delimited list of tags to the current link.
		/// </summary>
		/// <param name="tags">A comma-delimited list of tags.</param>
		public void AddTags(string tags, string username)
		{
			// A null list passes this check and throws on Split. Empty pieces from ",," become
			// tags with empty names.
			if (tags != String.Empty)
			{
				string[] arrTags = tags.Split(',');

				foreach (string strTag in arrTags)
					LinkTags.Add(new Tag(strTag,username));
			}
		}

		/// <summary>
		/// Adds a comma-delimited list of tags to the current link.
		/// </summary>
		/// <param name="tags">A comma-delimited list of tags.</param>
		public void AddTags(string tags)
		{
			// Tags added without a username point at site-wide tag pages.
			AddTags(tags,String.Empty);
		}
	}
}
