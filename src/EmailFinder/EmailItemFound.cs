/*
 * Holds one found address with its source page, title, depth, engine, owner name and file path,
 * all as strings, and adds it to a collection only when no entry has the same address.
 */
using System.Collections.ObjectModel;

namespace EmailFinder
{
    public class EmailItemFound
    {
        public string email
        {
            get;
            set;
        }

        public string sourceUrl
        {
            get;
            set;
        }

        public string urlTitle
        {
            get;
            set;
        }

        public string depth
        {
            get;
            set;
        }

        public string searchEngine
        {
            get;
            set;
        }

        public string nameOwner
        {
            get;
            set;
        }

        public string filePath
        {
            get;
            set;
        }

        /// <summary>
        /// The scan is linear, so adding n items one by one costs about n²/2 comparisons.
        /// </summary>
        public static void AddItemIfNotExist(ref ObservableCollection<EmailItemFound> emails, EmailItemFound item)
        {
            bool isExisted = false;
            foreach (EmailItemFound one in emails)
            {
                if (one.email == item.email)
                {
                    isExisted = true;
                    break;
                }
            }
            // Two null emails compare equal, so only the first item without an address is kept.
            if (!isExisted)
                emails.Add(item);
        }
    }
}
