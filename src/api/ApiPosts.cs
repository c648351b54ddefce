/*
 * Declares an empty public class with a no-argument constructor that does nothing.
 */
using System.Web;

namespace del.icio.us.api{
    public class ApiPosts
    {
        public ApiPosts()
        {
        }
    }
}
