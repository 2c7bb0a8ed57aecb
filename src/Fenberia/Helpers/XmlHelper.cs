namespace Fenberia.Helpers
{
    using System.IO;
    using System.Xml;

    public static class XmlHelper
    {
        /// <summary>
        /// The document read from the stream; null for a null stream.
        /// </summary>
        public static XmlDocument GetXmlFromStream(Stream stream)
        {
            if (stream == null)
            {
                return null;
            }

            var xml = new XmlDocument();
            using (stream)
            {
                xml.Load(stream);
            }

            return xml;
        }
    }
}
