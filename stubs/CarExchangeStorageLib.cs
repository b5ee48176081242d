// Stands in for CarExchangeStorageLib, the car adapter maker's COM library of exchange storages: KWP2000, ISO-TP and
// script packets with their requests, expected responses and script events, and their XML export. Plain managed
// containers that keep what the callers put in; the interop's names (IX, CoX, CoXClass) are kept so callers stay as written.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;

namespace CarExchangeStorageLib
{
    public enum Packet_PacketType { ptScript, ptKWP2000, ptISO15765 }

    public enum KWP2000Packet_PacketType { KWP2000Packet_PacketType_Request, KWP2000Packet_PacketType_PositiveResponse }

    public enum ISOTPPacket_PacketType { ISOTPPacket_PacketType_Request, ISOTPPacket_PacketType_PositiveResponse }

    public enum ISOTPPacket_TargetAddressType { ISOTPPacket_TargetAddressType_Physical, ISOTPPacket_TargetAddressType_Functional }

    public interface IXMLDOMNode
    {
        string xml { get; }
    }

    public interface IPacket
    {
    }

    public interface IExchangeData
    {
        Packet_PacketType PacketType { get; }
    }

    public interface IGeneralExchangeData : IExchangeData
    {
        IPacket Request { get; set; }
        IPacket Response { get; set; }
    }

    public interface IScriptableExchangeData : IExchangeData
    {
        IExchangeData exchangeData { get; set; }
        object GetExchangeData();
        void SetScriptEventByName(string eventName, string script);
        string GetScriptEventByName(string eventName);
    }

    public interface IKWP2000Packet : IPacket
    {
        KWP2000Packet_PacketType KWP2000Type { get; set; }
        byte SID { get; set; }
        object data { get; set; }
        bool UseAdditionalLength { get; set; }
        object IsEqualOption_DataVerificationMask { get; set; }
        IPacket CreateEmptyPositiveResponse();
    }

    public interface IISOTPPacket : IPacket
    {
        ISOTPPacket_PacketType ISOTPPacketType { get; set; }
        ISOTPPacket_TargetAddressType TargetAddressType { get; set; }
        ushort TargetAddress { get; set; }
        ushort SourceAddress { get; set; }
        byte SID { get; set; }
        object data { get; set; }
        object IsEqualOption_DataVerificationMask { get; set; }
        IPacket CreateEmptyPositiveResponse();
    }

    public interface IExchangeStorage
    {
        uint count { get; }
        IExchangeData get_Items(uint index);
        void AddItem(IExchangeData item);
        void SetScriptEventByName(string eventName, string script);
        string GetScriptEventByName(string eventName);
        IXMLDOMNode GetXMLNode();
        object ExportToXML();
    }

    [ComImport, Guid("6F1C2A01-3D5E-4B7A-9C11-000000000001"), CoClass(typeof(CoExchangeStorageClass))]
    public interface CoExchangeStorage : IExchangeStorage { }

    [ComImport, Guid("6F1C2A01-3D5E-4B7A-9C11-000000000002"), CoClass(typeof(CoExchangeDataClass))]
    public interface CoExchangeData : IGeneralExchangeData { }

    [ComImport, Guid("6F1C2A01-3D5E-4B7A-9C11-000000000003"), CoClass(typeof(CoScriptableExchangeDataClass))]
    public interface CoScriptableExchangeData : IScriptableExchangeData { }

    [ComImport, Guid("6F1C2A01-3D5E-4B7A-9C11-000000000004"), CoClass(typeof(CoKWP2000PacketClass))]
    public interface CoKWP2000Packet : IKWP2000Packet { }

    [ComImport, Guid("6F1C2A01-3D5E-4B7A-9C11-000000000005"), CoClass(typeof(CoISOTPPacketClass))]
    public interface CoISOTPPacket : IISOTPPacket { }

    /// <summary>A DOM node of an exported storage; an MSXML node too, as the window appends it to an MSXML document.</summary>
    public class XMLDOMNodeClass : MSXML2.XMLDOMNodeClass, IXMLDOMNode
    {
        public XMLDOMNodeClass(XmlNode node) : base(node) { Node = node; }
        public XmlNode Node { get; }
    }

    /// <summary>An item that writes itself into an exported storage.</summary>
    internal interface IExportable
    {
        XmlElement ToXml(XmlDocument doc);
    }

    internal static class XmlExport
    {
        internal static void Events(Dictionary<string, string> events, XmlElement parent)
        {
            foreach (KeyValuePair<string, string> e in events)
            {
                XmlElement element = parent.OwnerDocument.CreateElement("Event");
                element.SetAttribute("name", e.Key);
                element.InnerText = e.Value;
                parent.AppendChild(element);
            }
        }
    }

    public class CoExchangeStorageClass : CoExchangeStorage
    {
        private readonly List<IExchangeData> items = new List<IExchangeData>();
        private readonly Dictionary<string, string> events = new Dictionary<string, string>();

        public uint count => (uint)items.Count;

        public IExchangeData get_Items(uint index) => items[(int)index];

        public void AddItem(IExchangeData item) => items.Add(item);

        public void SetScriptEventByName(string eventName, string script) => events[eventName] = script;

        public string GetScriptEventByName(string eventName) => events.TryGetValue(eventName, out string script) ? script : null;

        public IXMLDOMNode GetXMLNode() => new XMLDOMNodeClass(ToXml(new XmlDocument()));

        public object ExportToXML()
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(ToXml(doc));
            return new XMLDOMNodeClass(doc);
        }

        private XmlElement ToXml(XmlDocument doc)
        {
            XmlElement element = doc.CreateElement("ExchangeStorage");
            XmlExport.Events(events, element);
            foreach (IExchangeData item in items)
            {
                element.AppendChild(((IExportable)item).ToXml(doc));
            }
            return element;
        }
    }

    public class CoExchangeDataClass : CoExchangeData, IExportable
    {
        public IPacket Request { get; set; }
        public IPacket Response { get; set; }

        public Packet_PacketType PacketType => (Request ?? Response) is IISOTPPacket ? Packet_PacketType.ptISO15765 : Packet_PacketType.ptKWP2000;

        public XmlElement ToXml(XmlDocument doc)
        {
            XmlElement element = doc.CreateElement("Exchange");
            element.SetAttribute("type", PacketType.ToString());
            if (Request != null)
            {
                element.AppendChild(((Packet)Request).ToXml(doc, "Request"));
            }
            if (Response != null)
            {
                element.AppendChild(((Packet)Response).ToXml(doc, "Response"));
            }
            return element;
        }
    }

    public class CoScriptableExchangeDataClass : CoScriptableExchangeData, IExportable
    {
        private readonly Dictionary<string, string> events = new Dictionary<string, string>();

        public IExchangeData exchangeData { get; set; }

        public Packet_PacketType PacketType => Packet_PacketType.ptScript;

        public object GetExchangeData() => exchangeData;

        public void SetScriptEventByName(string eventName, string script) => events[eventName] = script;

        public string GetScriptEventByName(string eventName) => events.TryGetValue(eventName, out string script) ? script : null;

        public XmlElement ToXml(XmlDocument doc)
        {
            XmlElement element = doc.CreateElement("Script");
            XmlExport.Events(events, element);
            if (exchangeData != null)
            {
                element.AppendChild(((IExportable)exchangeData).ToXml(doc));
            }
            return element;
        }
    }

    /// <summary>What KWP2000 and ISO-TP packets share: service id, data and the expected-data mask.</summary>
    public abstract class Packet
    {
        public byte SID { get; set; }
        public object data { get; set; }
        public object IsEqualOption_DataVerificationMask { get; set; }

        internal static string Hex(object bytes) => bytes == null ? null : string.Join(" ", ((byte[])bytes).Select(b => b.ToString("X2")));

        internal virtual XmlElement ToXml(XmlDocument doc, string name)
        {
            XmlElement element = doc.CreateElement(name);
            element.SetAttribute("SID", SID.ToString("X2"));
            element.SetAttribute("data", Hex(data) ?? "");
            if (IsEqualOption_DataVerificationMask != null)
            {
                element.SetAttribute("mask", Hex(IsEqualOption_DataVerificationMask));
            }
            return element;
        }
    }

    public class CoKWP2000PacketClass : Packet, CoKWP2000Packet
    {
        public KWP2000Packet_PacketType KWP2000Type { get; set; }
        public bool UseAdditionalLength { get; set; }

        public IPacket CreateEmptyPositiveResponse()
        {
            return new CoKWP2000PacketClass
            {
                KWP2000Type = KWP2000Packet_PacketType.KWP2000Packet_PacketType_PositiveResponse,
                SID = (byte)(SID + 0x40),
                UseAdditionalLength = UseAdditionalLength,
                data = new byte[0]
            };
        }

        internal override XmlElement ToXml(XmlDocument doc, string name)
        {
            XmlElement element = base.ToXml(doc, name);
            element.SetAttribute("packet", "KWP2000");
            if (UseAdditionalLength)
            {
                element.SetAttribute("additionalLength", "true");
            }
            return element;
        }
    }

    public class CoISOTPPacketClass : Packet, CoISOTPPacket
    {
        public ISOTPPacket_PacketType ISOTPPacketType { get; set; }
        public ISOTPPacket_TargetAddressType TargetAddressType { get; set; }
        public ushort TargetAddress { get; set; }
        public ushort SourceAddress { get; set; }

        public IPacket CreateEmptyPositiveResponse()
        {
            return new CoISOTPPacketClass
            {
                ISOTPPacketType = ISOTPPacket_PacketType.ISOTPPacket_PacketType_PositiveResponse,
                TargetAddressType = TargetAddressType,
                TargetAddress = SourceAddress,
                SourceAddress = TargetAddress,
                SID = (byte)(SID + 0x40),
                data = new byte[0]
            };
        }

        internal override XmlElement ToXml(XmlDocument doc, string name)
        {
            XmlElement element = base.ToXml(doc, name);
            element.SetAttribute("packet", "ISOTP");
            element.SetAttribute("target", TargetAddress.ToString("X3"));
            element.SetAttribute("source", SourceAddress.ToString("X3"));
            return element;
        }
    }
}
