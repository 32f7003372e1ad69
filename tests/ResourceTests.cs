using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using Xunit;

namespace PaperLookingOSD.Tests
{
    public class ResourceTests
    {
        /// <summary>
        /// MainWindow.panel_Loaded loads these through pack URIs; a missing one is swallowed by its
        /// catch and the notice shows neither icon nor scaling.
        /// </summary>
        [Fact]
        public void BuiltLibraryHoldsBothIcons()
        {
            Assembly osd = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "PaperLookingOSD.dll"));
            List<string> names = new List<string>();
            using (Stream stream = osd.GetManifestResourceStream("PaperLookingOSD.g.resources"))
            using (ResourceReader reader = new ResourceReader(stream))
            {
                IDictionaryEnumerator entry = reader.GetEnumerator();
                while (entry.MoveNext())
                {
                    names.Add((string)entry.Key);
                }
            }
            Assert.Contains("osdres/paper-display_on.png", names);
            Assert.Contains("osdres/paper-display_off.png", names);
        }
    }
}
