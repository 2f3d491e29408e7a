/*
 * Reads the query string of an OAuth redirect URI into an authorization code or an error code and
 * description; any other keys are ignored.
 */
using System;

namespace JPassword.Core
{
    public class OneDriveAuthResult
    {
        public string AuthorizeCode { get; private set; }
        public string ErrorCode { get; private set; }
        public string ErrorDescription { get; private set; }

        public OneDriveAuthResult(Uri resultUri)
        {
            foreach (var queryString in resultUri.Query.TrimStart('?').Split('&'))
            {
                // For "code=abc" t is ["code","abc"]; a matching key with no '=' leaves a single
                // element, so t[1] throws.
                var t = queryString.Split('=');
                switch (t[0])
                {
                    case "code": AuthorizeCode = t[1]; break;
                    case "error": ErrorCode = t[1]; break;
                    // Only the description is unescaped; the code and error values are stored
                    // exactly as they appear.
                    case "error_description": ErrorDescription = Uri.UnescapeDataString(t[1]); break;
                }
            }
        }
    }
}
