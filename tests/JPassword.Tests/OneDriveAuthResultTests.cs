/*
 * Checks that OneDriveAuthResult parses the query of a redirect URI: a code parameter fills
 * AuthorizeCode, error parameters fill ErrorCode and ErrorDescription, and unrelated keys are
 * ignored.
 */
using System;
using JPassword.Core;
using Xunit;

namespace JPassword.Tests
{
    public class OneDriveAuthResultTests
    {
        [Fact]
        public void ReadsTheCodeAndSkipsUnknownKeys()
        {
            var result = new OneDriveAuthResult(new Uri("https://login.live.com/oauth20_desktop.srf?code=M123&lc=1033"));

            Assert.Equal("M123", result.AuthorizeCode);
            Assert.Null(result.ErrorCode);
        }

        [Fact]
        public void ReadsAnErrorWithItsEscapedDescription()
        {
            // The description arrives percent-encoded, and the parser must decode each %20 to a
            // space.
            var result = new OneDriveAuthResult(new Uri("https://login.live.com/oauth20_desktop.srf?error=access_denied&error_description=The%20user%20said%20no"));

            Assert.Null(result.AuthorizeCode);
            Assert.Equal("access_denied", result.ErrorCode);
            Assert.Equal("The user said no", result.ErrorDescription);
        }
    }
}
