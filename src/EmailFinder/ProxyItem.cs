/*
 * Holds proxy settings as four strings; port is text rather than a number, and nothing here checks
 * any field.
 */
namespace EmailFinder
{
    public class ProxyItem
    {
        public string domain
        {
            get;
            set;
        }

        public string port
        {
            get;
            set;
        }

        public string user
        {
            get;
            set;
        }

        public string password
        {
            get;
            set;
        }
    }
}
