/*
 * Checks that Group keeps its sites in name order, refuses a repeated name only while a
 * NameIsOccupied handler is attached, and that IsFree, GetByName and Remove agree on which names
 * are present.
 */
using System.Collections.Generic;
using System.Linq;
using PasswordFormat;
using Xunit;

namespace JPassword.Tests
{
    public class GroupTests
    {
        [Fact]
        public void AddKeepsSitesSortedByName()
        {
            // Sites added as charlie, alpha, bravo must read back alphabetically.
            Group group = new Group("g");
            group.Add(new Site { Name = "charlie" });
            group.Add(new Site { Name = "alpha" });
            group.Add(new Site { Name = "bravo" });

            Assert.Equal(new[] { "alpha", "bravo", "charlie" }, group.Sites.Select(s => s.Name));
            Assert.Equal(3, group.Count);
        }

        [Fact]
        public void RepeatedNameIsRefusedOnlyWhileNameIsOccupiedIsHandled()
        {
            Group group = new Group("g");
            group.Add(new Site { Name = "a" });
            // No handler is attached yet, so the duplicate is kept.
            group.Add(new Site { Name = "a" });
            Assert.Equal(2, group.Count);

            var reported = new List<string>();
            group.NameIsOccupied += reported.Add;
            // With a handler attached, this duplicate is dropped and its name is reported once.
            group.Add(new Site { Name = "a" });

            Assert.Equal(2, group.Count);
            Assert.Equal(new[] { "a" }, reported);
        }

        [Fact]
        public void IsFreeRemoveAndGetByName()
        {
            Site site = new Site { Name = "a" };
            Group group = new Group("g");
            group.Add(site);

            Assert.False(group.IsFree("a"));
            Assert.True(group.IsFree("b"));
            Assert.Same(site, group.GetByName("a"));
            Assert.Null(group.GetByName("b"));

            // A second Remove of the same site finds nothing and returns false.
            Assert.True(group.Remove(site));
            Assert.False(group.Remove(site));
            Assert.True(group.IsFree("a"));
        }
    }
}
