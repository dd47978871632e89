/*
 * Checks SearchAliases<string>. Add takes aliases separated by commas or semicolons together with
 * one value. Search returns the values of matching aliases in the order added, or null when
 * nothing matches.
 */
using OLToolbox.Layers;
using Xunit;

namespace OutlookToolbox.Tests
{
    public class SearchAliasesTests
    {
        /// <summary>
        /// Three values: two with three aliases each, and views with two, separated by a semicolon.
        /// </summary>
        static SearchAliases<string> Build()
        {
            var aliases = new SearchAliases<string>();
            aliases.Add("/safe, safe mode, start without add-ins", "safe");
            aliases.Add("/cleanrules, clean rules, delete all rules", "rules");
            aliases.Add("clean views; reset views", "views");
            return aliases;
        }

        [Fact]
        public void MultiWordAliasesAreFoundByTheirWholeTextOrTheirLastWords()
        {
            var aliases = Build();

            // Case and runs of white space are ignored. A query matches the whole alias or its
            // last words, and its final word may be a prefix: "all rul" finds "delete all rules".
            Assert.Equal(new[] { "safe" }, aliases.Search("Start  WITHOUT\tadd-ins"));
            Assert.Equal(new[] { "safe" }, aliases.Search("without add"));
            Assert.Equal(new[] { "safe" }, aliases.Search("add-ins"));
            Assert.Equal(new[] { "rules" }, aliases.Search("all rul"));
            Assert.Equal(new[] { "views" }, aliases.Search("reset"));
        }

        [Fact]
        public void APrefixFindsEveryKeyItStartsOncePerAliasInTheOrderAdded()
        {
            var aliases = Build();

            // Each value appears once even when several of its aliases match, and in the order
            // added, not sorted: zebra comes before alpha.
            Assert.Equal(new[] { "rules", "views" }, aliases.Search("clean"));
            Assert.Equal(new[] { "safe", "rules" }, aliases.Search("/"));
            Assert.Equal(new[] { "rules", "views" }, aliases.Search("r"));   // rules, reset views
            Assert.Equal(new[] { "safe" }, aliases.Search("s"));             // safe mode, start without add-ins
            Assert.Equal(new[] { "rules" }, aliases.Search("rules"));        // the last word of two of its aliases

            var order = new SearchAliases<string>();
            order.Add("zebra crossing", "z");
            order.Add("alpha crossing", "a");
            Assert.Equal(new[] { "z", "a" }, order.Search("crossing"));
        }

        [Fact]
        public void NoMatchGivesNull()
        {
            var aliases = Build();

            // Queries that are only white space, and searches on an empty instance, return null
            // rather than an empty array.
            Assert.Null(aliases.Search("archive"));
            Assert.Null(aliases.Search("zzz"));
            Assert.Null(aliases.Search(" \r\n "));
            Assert.Null(new SearchAliases<string>().Search("safe"));
        }
    }
}
