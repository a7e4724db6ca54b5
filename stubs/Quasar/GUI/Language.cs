// Stand-in for the maker's engine (Quasar.*): the string table (Content/Strings.xml) and the Translate() extension.
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quasar.Language
{
    public static class LanguageManager
    {
        static TextTable texts;
        /// <summary>The English table, read on first use from Content/Strings.xml: &lt;Strings&gt;&lt;Text key="..."&gt;text&lt;/Text&gt;...</summary>
        public static TextTable Texts => texts ??= new TextTable(ContentPipeline.ContentManager.PathOf("Strings", ".xml"));
    }

    public class TextTable
    {
        readonly Dictionary<string, string> texts = new Dictionary<string, string>();
        internal TextTable(string file)
        {
            foreach (var e in XElement.Load(file).Elements("Text")) texts[(string)e.Attribute("key")] = e.Value;
        }
        /// <summary>The text for <paramref name="key"/>; the key itself when the table has none.</summary>
        public string this[string key] => key != null && texts.TryGetValue(key, out var t) ? t : key;
    }

    public static class LanguageExtender
    {
        public static string Translate(this string key) => LanguageManager.Texts[key];
    }
}
