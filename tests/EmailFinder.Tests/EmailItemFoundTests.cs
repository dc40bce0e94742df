/*
 * Checks that AddItemIfNotExist keeps one item per address: the first item reported stays, with
 * its source URL, and a new address is added after it.
 */
using System.Collections.ObjectModel;
using Xunit;

namespace EmailFinder.Tests
{
    public class EmailItemFoundTests
    {
        [Fact]
        public void AddItemIfNotExistKeepsOneItemPerAddress()
        {
            ObservableCollection<EmailItemFound> emails = new ObservableCollection<EmailItemFound>();
            EmailItemFound.AddItemIfNotExist(ref emails, new EmailItemFound { email = "info@example.com", sourceUrl = "http://example.com/" });
            EmailItemFound.AddItemIfNotExist(ref emails, new EmailItemFound { email = "info@example.com", sourceUrl = "http://example.com/contact" });
            EmailItemFound.AddItemIfNotExist(ref emails, new EmailItemFound { email = "sales@example.com", sourceUrl = "http://example.com/contact" });

            // The repeated address from the contact page is dropped, which leaves two items.
            Assert.Equal(2, emails.Count);
            Assert.Equal("http://example.com/", emails[0].sourceUrl);
            Assert.Equal("sales@example.com", emails[1].email);
        }
    }
}
