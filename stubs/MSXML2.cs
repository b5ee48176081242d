// Stand-in for MSXML2 (Microsoft XML Core Services, COM): a DOM document and its nodes over System.Xml.
// A node is also a ServiceAPILib.IXMLDOMNode, as the maker's libraries take MSXML nodes.
using System.Xml;

namespace MSXML2
{
    public interface IXMLDOMNode
    {
        IXMLDOMNode firstChild { get; }
        IXMLDOMNode appendChild(IXMLDOMNode newChild);
        string xml { get; }
    }

    public interface IXMLDOMElement : IXMLDOMNode
    {
    }

    public interface IXMLDOMDocument : IXMLDOMNode
    {
        bool loadXML(string bstrXML);
        bool load(object xmlSource);
        void save(object destination);
        IXMLDOMElement documentElement { get; }
    }

    public class XMLDOMNodeClass : IXMLDOMElement, ServiceAPILib.IXMLDOMNode
    {
        internal readonly XmlNode node;

        internal XMLDOMNodeClass(XmlNode node) { this.node = node; }

        internal static XMLDOMNodeClass Wrap(XmlNode node) { return node == null ? null : new XMLDOMNodeClass(node); }

        public virtual IXMLDOMNode firstChild { get { return Wrap(node.FirstChild); } }

        public virtual IXMLDOMNode appendChild(IXMLDOMNode newChild)
        {
            XmlDocument owner = node as XmlDocument ?? node.OwnerDocument;
            XmlNode child = newChild is XMLDOMNodeClass known ? known.node : null;
            if (child == null)
            {
                XmlDocument other = new XmlDocument();
                other.LoadXml(newChild.xml);
                child = other.DocumentElement;
            }
            if (child.OwnerDocument != owner)
                child = owner.ImportNode(child, true);
            return Wrap(node.AppendChild(child));
        }

        public virtual string xml { get { return node.OuterXml; } }
    }

    public class DOMDocumentClass : XMLDOMNodeClass, IXMLDOMDocument
    {
        XmlDocument Doc { get { return (XmlDocument)node; } }

        public DOMDocumentClass() : base(new XmlDocument()) { }

        public virtual bool loadXML(string bstrXML)
        {
            try { Doc.LoadXml(bstrXML); return true; }
            catch (XmlException) { Doc.RemoveAll(); return false; }
        }

        public virtual bool load(object xmlSource)
        {
            try { Doc.Load((string)xmlSource); return true; }
            catch (XmlException) { Doc.RemoveAll(); return false; }
            catch (System.IO.IOException) { Doc.RemoveAll(); return false; }
        }

        public virtual void save(object destination) { Doc.Save((string)destination); }

        public virtual IXMLDOMElement documentElement { get { return (IXMLDOMElement)Wrap(Doc.DocumentElement); } }
    }
}
