// Stand-in for the del.icio.us site, which can't be reached here: not the real service.
// It answers the RSS feed and API requests that the library sends, worked out from a store
// of bookmarks loaded from an XML file, on 127.0.0.1 only. The API is served over https only,
// through a proxy CONNECT tunnel and with a self-signed certificate made at start.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace DeliciousSite
{
	/// <summary>
	/// A stand-in del.icio.us site, serving a store of users and their posts over HTTP.
	/// </summary>
	public class Site
	{

		#region variables

		static readonly XNamespace _rdf  = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
		static readonly XNamespace _rss  = "http://purl.org/rss/1.0/";
		static readonly XNamespace _dc   = "http://purl.org/dc/elements/1.1/";
		static readonly XNamespace _taxo = "http://purl.org/rss/1.0/modules/taxonomy/";

		XElement _store;
		TcpListener _listener;
		X509Certificate2 _certificate;

		#endregion


		/// <summary>
		/// Starts the stand-in: DeliciousSite PORT [DATAFILE].
		/// </summary>
		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.WriteLine("usage: DeliciousSite PORT [DATAFILE]");
				return 1;
			}

			string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "site.xml");
			Site site = new Site(dataFile);
			int port = site.Start(int.Parse(args[0]));
			string pemFile = Path.Combine(Path.GetTempPath(), "del.icio.us-stand-in.pem");

			File.WriteAllText(pemFile, site.Certificate.ExportCertificatePem());
			Console.WriteLine("del.icio.us stand-in listening on http://127.0.0.1:" + port + "/ with " + dataFile
				+ "; its certificate is in " + pemFile);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}


		/// <summary>
		/// Initializes a new instance of the Site class.
		/// </summary>
		/// <param name="dataFile">The XML file of users and their posts.</param>
		public Site(string dataFile)
		{
			_store = XElement.Load(dataFile);

			CertificateRequest request = new CertificateRequest("CN=del.icio.us", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
			names.AddDnsName("del.icio.us");
			request.CertificateExtensions.Add(names.Build());
			_certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
		}


		/// <summary>
		/// Gets the self-signed certificate that the stand-in serves https with.
		/// </summary>
		public X509Certificate2 Certificate
		{
			get
			{
				return _certificate;
			}
		}


		/// <summary>
		/// Listens on 127.0.0.1 and serves requests on a background thread.
		/// </summary>
		/// <param name="port">The port, or 0 for any free one.</param>
		/// <returns>The port listened on.</returns>
		public int Start(int port)
		{
			_listener = new TcpListener(IPAddress.Loopback, port);
			_listener.Start();

			Thread thread = new Thread(acceptLoop);
			thread.IsBackground = true;
			thread.Start();

			return ((IPEndPoint)_listener.LocalEndpoint).Port;
		}


		private void acceptLoop()
		{
			while (true)
			{
				TcpClient client = _listener.AcceptTcpClient();
				ThreadPool.QueueUserWorkItem(delegate
				{
					// A client that drops the connection or refuses the certificate ends only its own request.
					try
					{
						serve(client);
					}
					catch (Exception e) when (e is IOException || e is AuthenticationException)
					{
					}
				});
			}
		}


		/// <summary>
		/// Reads one request (a request line and headers) and writes its answer. An https request
		/// comes as a CONNECT to del.icio.us:443, then TLS, then the request itself.
		/// </summary>
		private void serve(TcpClient client)
		{
			using (client)
			{
				Stream stream = client.GetStream();
				string authorization;
				string[] requestLine = readRequest(stream, out authorization);
				string root = "http://del.icio.us/";

				if (requestLine[0] == "CONNECT" && requestLine.Length == 3 && requestLine[1] == "del.icio.us:443")
				{
					byte[] established = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
					stream.Write(established, 0, established.Length);

					SslStream tls = new SslStream(stream);
					tls.AuthenticateAsServer(_certificate);
					stream = tls;
					requestLine = readRequest(stream, out authorization);
					root = "https://del.icio.us/";
				}

				// The target is absolute ("http://del.icio.us/rss/joe/") when sent through a
				// proxy, else a path.
				int status = 404;
				string body = "not found";

				if (requestLine.Length == 3 && requestLine[0] != "CONNECT")
					body = answer(new Uri(new Uri(root), requestLine[1]), authorization, out status);

				byte[] content = Encoding.UTF8.GetBytes(body);
				string head = "HTTP/1.1 " + status + " " + (HttpStatusCode)status + "\r\n"
					+ "Content-Type: " + (status == 200 ? "text/xml" : "text/plain") + "; charset=utf-8\r\n"
					+ "Content-Length: " + content.Length + "\r\n"
					+ (status == 401 ? "WWW-Authenticate: Basic realm=\"del.icio.us API\"\r\n" : String.Empty)
					+ "Connection: close\r\n\r\n";

				byte[] headBytes = Encoding.ASCII.GetBytes(head);
				stream.Write(headBytes, 0, headBytes.Length);
				stream.Write(content, 0, content.Length);
			}
		}


		/// <summary>
		/// Reads a request line and headers, and returns the request line's parts.
		/// </summary>
		private static string[] readRequest(Stream stream, out string authorization)
		{
			StreamReader reader = new StreamReader(stream, Encoding.ASCII);
			string[] requestLine = (reader.ReadLine() ?? String.Empty).Split(' ');
			string line;

			authorization = String.Empty;

			while (!String.IsNullOrEmpty(line = reader.ReadLine()))
				if (line.StartsWith("Authorization:", StringComparison.OrdinalIgnoreCase))
					authorization = line.Substring("Authorization:".Length).Trim();

			return requestLine;
		}


		/// <summary>
		/// Works out the answer to a request from the store.
		/// </summary>
		private string answer(Uri uri, string authorization, out int status)
		{
			string[] path = uri.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries)
				.Select(Uri.UnescapeDataString).ToArray();

			status = 200;

			if (path.Length > 0 && path[0] == "rss")
				return feed(path.Skip(1).ToArray());

			if (path.Length > 0 && path[0] == "api" && uri.Scheme == Uri.UriSchemeHttps)
			{
				XElement user = authenticate(authorization);

				if (user == null)
				{
					status = 401;
					return "unauthorized";
				}

				string call = String.Join("/", path.Skip(1));

				if (call == "tags/get")
					return tagCounts(user);

				if (call == "posts/dates")
					return dateCounts(user, queryValue(uri.Query, "tag"));
			}

			status = 404;
			return "not found";
		}


		/// <summary>
		/// Returns the user whose name and password the basic Authorization header holds, or null.
		/// </summary>
		private XElement authenticate(string authorization)
		{
			if (!authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
				return null;

			string pair;

			try
			{
				pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
			}
			catch (FormatException)
			{
				return null;
			}

			int colon = pair.IndexOf(':');

			if (colon < 0)
				return null;

			return _store.Elements("user").FirstOrDefault(u => (string)u.Attribute("name") == pair.Substring(0, colon)
				&& (string)u.Attribute("password") == pair.Substring(colon + 1));
		}


		/// <summary>
		/// The RSS 1.0 feed of /rss/, /rss/USER/, /rss/tag/T1+T2/ or /rss/USER/T1+T2/: the matching
		/// posts, newest first.
		/// </summary>
		private string feed(string[] query)
		{
			string username = null;
			string[] tags = new string[0];

			if (query.Length > 0 && query[0] != "tag")
				username = query[0];

			if (query.Length > 1)
				tags = query[1].Split('+', StringSplitOptions.RemoveEmptyEntries);

			string page = String.Join("/", query);

			XElement rdf = new XElement(_rdf + "RDF",
				new XAttribute(XNamespace.Xmlns + "rdf", _rdf.NamespaceName),
				new XAttribute("xmlns", _rss.NamespaceName),
				new XAttribute(XNamespace.Xmlns + "dc", _dc.NamespaceName),
				new XAttribute(XNamespace.Xmlns + "taxo", _taxo.NamespaceName),
				new XElement(_rss + "channel",
					new XElement(_rss + "title", "del.icio.us/" + page),
					new XElement(_rss + "link", "http://del.icio.us/" + page),
					new XElement(_rss + "description", "posts at del.icio.us/" + page)));

			var posts = _store.Elements("user")
				.Where(u => username == null || (string)u.Attribute("name") == username)
				.SelectMany(u => u.Elements("post"))
				.Where(p => tags.All(t => tagsOf(p).Contains(t)))
				.OrderByDescending(timeOf);

			foreach (XElement p in posts)
				rdf.Add(new XElement(_rss + "item",
					new XAttribute(_rdf + "about", (string)p.Attribute("url")),
					new XElement(_rss + "title", (string)p.Attribute("title")),
					new XElement(_rss + "link", (string)p.Attribute("url")),
					new XElement(_rss + "description", (string)p.Attribute("description")),
					new XElement(_dc + "creator", (string)p.Parent.Attribute("name")),
					new XElement(_taxo + "topics", new XElement(_rdf + "Bag",
						tagsOf(p).Select(t => new XElement(_rdf + "li", new XAttribute("resource", "http://del.icio.us/tag/" + t)))))));

			return rdf.ToString();
		}


		/// <summary>
		/// The user's tags, each with how many of the user's posts carry it.
		/// </summary>
		private string tagCounts(XElement user)
		{
			return new XElement("tags", user.Elements("post").SelectMany(tagsOf)
				.GroupBy(t => t).OrderBy(g => g.Key, StringComparer.Ordinal)
				.Select(g => new XElement("tag", new XAttribute("tag", g.Key), new XAttribute("count", g.Count())))).ToString();
		}


		/// <summary>
		/// Per day, how many of the user's posts carry the tag, or all of them when it is empty.
		/// </summary>
		private string dateCounts(XElement user, string tag)
		{
			return new XElement("dates", user.Elements("post")
				.Where(p => tag == String.Empty || tagsOf(p).Contains(tag))
				.GroupBy(p => timeOf(p).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)).OrderByDescending(g => g.Key, StringComparer.Ordinal)
				.Select(g => new XElement("date", new XAttribute("date", g.Key), new XAttribute("count", g.Count())))).ToString();
		}


		private static string[] tagsOf(XElement post)
		{
			return ((string)post.Attribute("tags") ?? String.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries);
		}


		private static DateTime timeOf(XElement post)
		{
			return XmlConvert.ToDateTime((string)post.Attribute("time"), XmlDateTimeSerializationMode.Utc);
		}


		/// <summary>
		/// Returns the value of a name in a query string such as "?&amp;tag=css", or an empty string.
		/// </summary>
		private static string queryValue(string query, string name)
		{
			foreach (string pair in query.TrimStart('?').Split('&'))
				if (pair.StartsWith(name + "="))
					return Uri.UnescapeDataString(pair.Substring(name.Length + 1));

			return String.Empty;
		}
	}
}
