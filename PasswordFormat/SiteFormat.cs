/*
 * Stores a user's sites in named groups and saves the whole set to one file. Group keeps its Site
 * list sorted by name. When a name is already taken, Group raises its event instead of adding the
 * site. SiteFormat holds two fixed groups plus a list of custom ones. Save serializes the object
 * graph with BinaryFormatter and encrypts it with DPAPI; Open reverses this, accepts unencrypted
 * bytes as a fallback, and limits which types can be deserialized through SiteBinder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

namespace PasswordFormat
{
    [Serializable]
    public class Group
    {
        /// <summary>
        /// Raised by Add with the rejected name. Add refuses a duplicate only when at least one
        /// handler is attached, so with no subscriber a second site with the same name is stored.
        /// </summary>
        public event Action<string> NameIsOccupied;

        public bool IsComon { get; set; }
        public string Name { get; set; }
        public List<Site> Sites { get; set; }

        /// <summary>
        /// Reads through Sites, so it throws if Sites has been set to null.
        /// </summary>
        public int Count { get { return Sites.Count; } }

        public Group()
        {
            Sites = new List<Site>();
        }
        public Group(string Name, bool IsComon = false)
        {
            this.IsComon = IsComon;
            Sites = new List<Site>();
            this.Name = Name;
        }
        /// <summary>
        /// Keeps the passed list itself rather than a copy, and does not sort it; order is only
        /// restored by the next Add.
        /// </summary>
        public Group(string Name, List<Site> Sites, bool IsComon = false)
        {
            this.IsComon = IsComon;
            this.Sites = Sites;
            this.Name = Name;
        }

        /// <summary>
        /// Names are compared with string ==, which is ordinal and case-sensitive, so "Mail" and
        /// "mail" can coexist. After inserting, the whole list is re-sorted by Name.CompareTo.
        /// </summary>
        public void Add(Site site)
        {
            foreach(Site c in Sites)
            {
                if(c.Name == site.Name && NameIsOccupied != null)
                {
                    NameIsOccupied(site.Name);
                    return;
                }
            }
            Sites.Add(site);
            Sites.Sort((site1, site2) => { return site1.Name.CompareTo(site2.Name); });
        }
        public bool IsFree(string name)
        {
            foreach(Site c in Sites)
            {
                if(c.Name == name)
                {
                    return false;
                }    
            }
            return true;
        }
        public bool Remove(Site site)
        {
            if(Sites.Contains(site))
            {
                Sites.Remove(site);
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Returns the first site whose name matches exactly, using the same comparison as Add and
        /// IsFree, or default(Site) if none does.
        /// </summary>
        public Site GetByName(string name)
        {
            foreach(Site c in Sites)
            {
                if(c.Name == name)
                {
                    return c;
                }
            }
            return default(Site);
        }

        public override string ToString()
        {
            return Name;
        }
    }
    [Serializable]
    public class SiteFormat
    {
        public Group Favorite { get; set; }
        public Group Default { get; set; }

        public List<Group> CustomGroups { get; set; }

        /// <summary>
        /// Both fixed groups are marked IsComon; these names are what ToString shows for them.
        /// </summary>
        public SiteFormat()
        {
            Favorite = new Group("groupFavorite", true);
            Default = new Group("groupDefault", true);
            CustomGroups = new List<Group>();
        }

        public static SiteFormat Open(string path)
        {
            SiteFormat sites = new SiteFormat();
            // A missing file is not an error: the caller gets a fresh set with empty fixed groups.
            if (!File.Exists(path))
            {
                return sites;
            }

            using (FileStream reader = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new SiteBinder();

                // The as cast gives null when the file holds some other root type; a type the
                // binder rejects throws SerializationException instead.
                sites = formatter.Deserialize(Decrypt(reader)) as SiteFormat;

            }
            return sites;
        }
        public void Save(string path)
        {

            // If the old file cannot be deleted, nothing is written and the error reaches the
            // caller.
            try
            {
                if(File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch
            {
                throw;
            }

            using (FileStream writer = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                MemoryStream plain = new MemoryStream();
                formatter.Serialize(plain, this);
                // The file holds the data encrypted for the current Windows user (DPAPI).
                byte[] data = ProtectedData.Protect(plain.ToArray(), null, DataProtectionScope.CurrentUser);
                writer.Write(data, 0, data.Length);

            }
        }

        /// <summary>
        /// Decrypts the file's bytes; a file saved before encryption is read as it is.
        /// </summary>
        private static Stream Decrypt(Stream file)
        {
            MemoryStream bytes = new MemoryStream();
            // CopyTo leaves the buffer positioned at its end, which is why the fallback below
            // rewinds it before the formatter reads it.
            file.CopyTo(bytes);
            try
            {
                return new MemoryStream(ProtectedData.Unprotect(bytes.ToArray(), null, DataProtectionScope.CurrentUser));
            }
            catch (CryptographicException)
            {
                bytes.Position = 0;
                return bytes;
            }
        }

        /// <summary>
        /// Applied only when reading; Save serializes without it.
        /// </summary>
        private sealed class SiteBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException("Type not allowed: " + typeName);
                }
                return type;
            }

            /// <summary>
            /// Accepts types from this assembly, plus types from the assembly defining object whose
            /// namespace is System or System.Collections.Generic. Arrays are judged by their
            /// element type, and closed generics by each argument and then by their definition. For
            /// example, List&lt;Site&gt; passes because Site is local and List&lt;&gt; is in
            /// System.Collections.Generic, while a generic whose argument comes from another
            /// assembly fails.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }
                if (type.IsGenericType && !type.IsGenericTypeDefinition)
                {
                    foreach (Type arg in type.GetGenericArguments())
                    {
                        if (!IsAllowed(arg)) return false;
                    }
                    type = type.GetGenericTypeDefinition();
                }
                if (type.Assembly == typeof(SiteFormat).Assembly) return true;
                if (type.Assembly != typeof(object).Assembly) return false;
                return type.Namespace == "System" || type.Namespace == "System.Collections.Generic";
            }
        }
    }
}
