/*
 * A serializable record of one site's login entry, with optional named text fields kept alongside
 * the standard ones.
 */
using System;
using System.Collections.Generic;

namespace PasswordFormat
{
    [Serializable]
    public class Site
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public string Mail { get; set; }
        public Dictionary<string, string> CustomFields { get; set; }
    }
}
