/*
 * Checks that ExtractCulture returns a non-null, non-empty result for every entry in
 * LanguageSelection.possibleLanguages, and prints how long the checks took.
 */
using System;
using NUnit.Framework;
using AlbeLix.Language;

namespace AlbeLix.Tests
{
	[TestFixture]
	class LanguageSelectionTests
	{
		/// <summary>
		/// Test basic extraction operations.
		/// </summary>
        [Test]
        public void ExtractCultureTest()
        {
            DateTime begin = DateTime.Now;

            foreach (String possibleLanguage in LanguageSelection.possibleLanguages)
            {
                Assert.That(LanguageSelection.ExtractCulture(possibleLanguage), Is.Not.Null.And.Not.Empty);
            }

            // The cast truncates elapsed time to whole milliseconds; it is only printed, never
            // asserted.
            Console.WriteLine("Took " + (int)(DateTime.Now - begin).TotalMilliseconds);
        }
    }
}
