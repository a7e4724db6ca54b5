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

        /// <summary>Loads an asset; XmlSource reads Content/name.xml.</summary>
        public T Load<T>(string name) where T : class
        {
            if (typeof(T) == typeof(XmlSource)) return new XmlSource(File.ReadAllText(PathOf(name, ".xml"))) as T;
            throw new NotSupportedException("The stand-in content manager loads XmlSource only: " + typeof(T).Name);
        }
    }
}
