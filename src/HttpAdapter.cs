using System;
using System.Net;
using System.IO;
using System.Threading;

namespace del.icio.us
{
	/// <summary>
	/// Static-only helper; the private constructor stops instances.
	/// </summary>
	internal class HttpAdapter
	{
		private HttpAdapter (){}

        // stores the last time this process ran 
		static DateTime _lastRun = DateTime.MinValue;
    

		/// <summary>
		/// This method blocks until a request may be made
		/// </summary>
		private static void WaitForDelicious ()
		{
			// get how long until we can run
			int waitMS = UntilRunMS ();
		
			// and wait
			if (waitMS > 0)
				Thread.Sleep (waitMS);
		}


		/// <summary>
		/// Makes a blocking call to delicious. We are 
		/// subject to a single request per second so we
		/// wait before authenticated requests.
		/// </summary>
		/// <param name="url">URL to request</param>
		/// <param name="username">Username to authenticate with</param>
		/// <param name="password">Password to autenticate with</param>
		/// <returns></returns>
		public static string GetRemoteData (string url, string username, string password)
			{
			//
			// Create Request object
			//
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create (url);
            request.UserAgent = "del.icio.us.net alpha : developer@mail.example";

			//
			// Create Response object
			//
			HttpWebResponse response = null;

			//
			// Add username and password
			//
			if(username != String.Empty)
			{
				CredentialCache myCredentialCache = new CredentialCache ();
				// The credential is bound to this exact URL with the basic scheme, so it is
				// offered only for this request's address.
				myCredentialCache.Add (new Uri (url), "basic", new NetworkCredential (username, password));
				request.Credentials = myCredentialCache;
				// Only authenticated calls are throttled; anonymous calls skip the wait and never
				// update the last run time.
				WaitForDelicious ();
			}


			//
			// call delicious
			//
			try{
				// The timestamp is recorded only after a response arrives, so the one-second gap
				// runs from the end of the previous authenticated call, not its start.
				response = (HttpWebResponse)request.GetResponse ();
				
				if(username!= String.Empty)
					Ran ();

				//
				// If the response was HTTP_OK (200) we can read
				// the output of the page and return it.
				//
				if (response.StatusCode != HttpStatusCode.OK)
				{
					response.Close ();
					throw new WebException ("Error while contacting del.icio.us");
				}


			}
			catch
			{ throw; }

			//
			// Return Response XML to user.
			//
			using (response)
			using (StreamReader reader = new StreamReader (response.GetResponseStream ()))
				return reader.ReadToEnd ();
		}
		
		/// <summary>
		/// Override to the above call that always passes through empty values for 
		/// username and password. This call will be used by the del.icio.us.posts.all
		/// and other public calls that do not need authentication
		/// </summary>
		/// <param name="url">URL to request</param>
		/// <returns></returns>
		public static string GetRemoteData (string url)
		{
			// Empty strings make the call anonymous and unthrottled.
			return GetRemoteData (url, string.Empty, string.Empty);
		}

	

		/// <summary>
		/// Returns the amount of time until we are released to 
		/// run the next call to del.icio.us. We can only make a 
		/// request once per second so we must wait.
		/// </summary>
		/// <returns>milliseconds till run</returns>
		private static int UntilRunMS ()
		{
			DateTime thisRun = DateTime.Now;
			int millis = 0;

			// MinValue means no authenticated call has run yet, so the first one never waits.
			if (_lastRun != DateTime.MinValue && _lastRun.AddSeconds (1) > thisRun) {
				// Example: last run at 10:00:00.300 and now 10:00:00.800 gives a 500 ms wait.
				millis = (int)(_lastRun.AddSeconds (1) - thisRun).TotalMilliseconds;
			}

			return millis;
		}


		/// <summary>
		/// Notify the system we ran
		/// </summary>
		private static void Ran ()
		{
			_lastRun = DateTime.Now;
		}



	}
}
