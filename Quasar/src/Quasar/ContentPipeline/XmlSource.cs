namespace Quasar.ContentPipeline
{
    /// <summary>
    /// The text of an XML file of the content folder.
    /// </summary>
    public class XmlSource
    {
        private string xmlCode;

        public string XmlCode { get { return xmlCode; } }

        /// <summary>
        /// Holds the text as read; it is not parsed here.
        /// </summary>
        public XmlSource(string xmlCode)
        {
            this.xmlCode = xmlCode;
        }
    }
}
