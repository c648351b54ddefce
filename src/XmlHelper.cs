using System.Xml;

namespace del.icio.us {
	internal class XmlHelper {
		public XmlHelper() {}

		/// <summary>
		/// Returns the namespace(s) relevant when
		/// parsing the XML from del.icio.us
		/// </summary>
		/// <param name="doc">The source XML document</param>
		/// <returns></returns>
		public static XmlNamespaceManager GetNamespaces(XmlDocument doc) {
			// The manager shares the document's name table, so it must be used with this same
			// document.
			XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
			// The default RSS 1.0 namespace gets the prefix def, because XPath cannot match
			// unprefixed elements in a default namespace.
			ns.AddNamespace ("def", "http://purl.org/rss/1.0/");
			ns.AddNamespace ("dc", "http://purl.org/dc/elements/1.1/");
			ns.AddNamespace ("rdf", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
			ns.AddNamespace ("syn", "http://purl.org/rss/1.0/modules/syndication/");
			ns.AddNamespace ("admin", "http://webns.net/mvcb/");
			ns.AddNamespace ("taxo", "http://purl.org/rss/1.0/modules/taxonomy/");
			return ns;
		}

		
		/// <summary>
		/// Returns the inner text content of the node
		/// described in XPATH.
		/// </summary>
		/// <param name="xpath">The XPath expression references the desired node.</param>
		/// <param name="doc">The document to parse.</param>
		/// <param name="nsm">The relevant namespace manager for this document.</param>
		/// <returns></returns>
		public static string XPathNode (string xpath, XmlDocument doc, XmlNamespaceManager nsm) {

			// A missing node yields an empty string rather than null, so callers cannot tell
			// absence from an empty element.
			if (doc.SelectSingleNode (xpath, nsm) != null )
				return doc.SelectSingleNode (xpath,nsm).InnerText;
			else
				return string.Empty;
		}
	}
}
