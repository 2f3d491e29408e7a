/*
 * A console example: it opens the site database at the given path and adds a sample site under the
 * given name to the built-in Default group if no site there already has that name. It saves the
 * file, then opens it again and prints every group with its sites and their custom fields.
 */
using System;
using System.Collections.Generic;
using PasswordFormat;

namespace Example
{
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("Usage: Example.exe <database file> <site name>");
                return 1;
            }
            string path = args[0];
            string name = args[1];

            // A missing file gives the two built-in groups.
            SiteFormat sites = SiteFormat.Open(path);
            // IsFree is checked first because Default has no NameIsOccupied handler subscribed, so
            // Add on its own would accept a duplicate name.
            if (sites.Default.IsFree(name))
            {
                sites.Default.Add(new Site
                {
                    Name = name,
                    Address = "https://" + name,
                    Login = "user",
                    Password = "secret",
                    CustomFields = new Dictionary<string, string> { { "Added", DateTime.Now.ToString("yyyy-MM-dd") } }
                });
                // Save runs only when a site was added, so a taken name leaves the file unchanged.
                sites.Save(path);
            }
            else
            {
                Console.WriteLine("The name '{0}' is taken in {1}; nothing added.", name, sites.Default.Name);
            }

            SiteFormat opened = SiteFormat.Open(path);
            // Favorite and Default come first, then the custom groups in their stored order.
            var groups = new List<Group> { opened.Favorite, opened.Default };
            groups.AddRange(opened.CustomGroups);
            foreach (Group group in groups)
            {
                Console.WriteLine("{0} ({1})", group.Name, group.Count);
                foreach (Site site in group.Sites)
                {
                    Console.WriteLine("  {0}  {1}  {2}", site.Name, site.Address, site.Login);
                    // A site created without CustomFields holds null there, so an empty dictionary
                    // is used and such a site prints no field lines.
                    foreach (var field in site.CustomFields ?? new Dictionary<string, string>())
                    {
                        Console.WriteLine("    {0}: {1}", field.Key, field.Value);
                    }
                }
            }
            return 0;
        }
    }
}
