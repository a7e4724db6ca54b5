// Stand-in for the maker's engine (Quasar.*): the content manager, which reads XML assets from Content/ beside the program.
using System;
using System.IO;

namespace Quasar.ContentPipeline
{
    public class XmlSource
    {
        public string XmlCode { get; }
        public XmlSource(string xmlCode) { XmlCode = xmlCode; }
    }

    public class ContentManager
    {
        /// <summary>The full path of a content file: Content/name+extension beside the running program.</summary>
        public static string PathOf(string name, string extension) => Path.Combine(AppContext.BaseDirectory, "Content", name + extension);

        /// <summary>Loads an asset: the callers load XmlSource only, read from Content/name.xml.</summary>
        public T Load<T>(string name) where T : class => new XmlSource(File.ReadAllText(PathOf(name, ".xml"))) as T;
    }
}
