/*
 * Builds ISO-TP request/response exchange records from a fixed packet type and target address
 * type, and adds them to an exchange storage. Target and source addresses are optional: their
 * properties record that a value was set, and BuildExchangeData copies only those values onto the
 * request packet. StoreExchange and StoreResponse either store the built exchange directly or wrap
 * it in a scriptable item first. The static helpers cast their object arguments to the library
 * interfaces before each property write.
 */
using System.Windows.Forms;
using CarAPILib;
using CarExchangeStorageLib;
using ECUConfiguratorLib;
using ScriptAPILib;

namespace IsoTpExchange
{
	internal partial class IsoTpPacketBuilder
	{
		/// <summary>
		/// Set once in the constructor and applied to every request packet built.
		/// </summary>
		private ISOTPPacket_PacketType packetType;
		private ISOTPPacket_TargetAddressType targetAddressType;
		private ushort targetAddress;
		private bool hasTargetAddress;
		/// <summary>
		/// Assigning this public field directly skips hasSourceAddress, so BuildExchangeData leaves
		/// the source address unset unless the SourceAddress property was used.
		/// </summary>
		public ushort sourceAddress;
		private bool hasSourceAddress;
        public ushort TargetAddress
        {
            get { return targetAddress; }
            set { targetAddress = value; hasTargetAddress = true; }
        }
        public ushort SourceAddress
        {
            get { return sourceAddress; }
            set { sourceAddress = value; hasSourceAddress = true; }
        }
        public IsoTpPacketBuilder(ISOTPPacket_PacketType packetType, ISOTPPacket_TargetAddressType targetAddressType)
        {
            this.packetType = packetType;
            this.targetAddressType = targetAddressType;
        }
        /// <summary>
        /// Same as StoreExchange, with no verification mask on the response.
        /// </summary>
        public bool StoreResponse(IExchangeStorage storage, byte serviceId, byte[] requestData, byte[] responseData, bool asScriptable) { return StoreExchange(storage, serviceId, requestData, responseData, null, asScriptable); }
        public bool StoreExchange(IExchangeStorage storage, byte serviceId, byte[] requestData, byte[] responseData, byte[] verificationMask, bool asScriptable)
        {
            CoScriptableExchangeData scriptableData;
            // The scriptable path stores a new scriptable item whose exchangeData is the built
            // exchange, while the other path stores the exchange itself. Both paths return true.
            if (asScriptable) 
            {
                scriptableData = new CoScriptableExchangeDataClass();
                SetExchangeData(scriptableData, BuildExchangeData(serviceId, requestData, responseData, verificationMask));
                AddExchangeItem(storage, scriptableData);
            }
            else AddExchangeItem(storage, BuildExchangeData(serviceId, requestData, responseData, verificationMask));
            return true;
        }

        /// <summary>
        /// Adds a scriptable item with no exchange data assigned.
        /// </summary>
        public bool StoreEmptyExchange(IExchangeStorage storage)
        {
            CoScriptableExchangeData item = new CoScriptableExchangeDataClass();
            AddExchangeItem(storage, item);
            return true;
        }
        public IExchangeData BuildExchangeData(byte serviceId, byte[] requestData, byte[] responseData, byte[] verificationMask)
		{
			CoExchangeData exchange;
            CoISOTPPacket request;
            CoISOTPPacket response;
            exchange = new CoExchangeDataClass();
			request = new CoISOTPPacketClass();
            SetPacketType(request, packetType);
            SetTargetAddressType(request, targetAddressType);
			// Addresses are written only when set through their properties, so an unset one keeps
			// the packet's default.
			if(hasTargetAddress)
			{
				SetTargetAddress(request, targetAddress);
			}
			if(hasSourceAddress)
			{
                SetSourceAddress(request, sourceAddress);
			}
            SetServiceId(request, serviceId);
            // The request packet is always built because the response is derived from it. It is
            // attached only when requestData is non-null, so with both arrays null the exchange
            // has neither side.
            if (requestData != null)
            {
                SetData(request, requestData);
                SetRequest(exchange, request);
            }
            if (responseData != null)
			{
                // Starts as an empty positive response to the request, then receives the response
                // bytes and, if given, the mask as the packet's data-verification option.
                response = (CoISOTPPacket)CreatePositiveResponse(request);
                SetData(response, responseData);
                if (verificationMask != null)
                {
                    SetDataVerificationMask(response, verificationMask);
                }
                SetResponse(exchange, response);
			}
            return exchange;
		}
        /// <summary>
        /// Each helper casts its object arguments to the interface it needs, so an argument of the
        /// wrong type throws InvalidCastException.
        /// </summary>
        internal static void AddExchangeItem(object storage, object item) { ((IExchangeStorage)storage).AddItem((IExchangeData)item); }
        internal static void SetExchangeData(object scriptable, object data) { ((IScriptableExchangeData)scriptable).exchangeData = (IExchangeData)data; }
        internal static void SetPacketType(object packet, ISOTPPacket_PacketType value) { ((IISOTPPacket)packet).ISOTPPacketType = value; }
        internal static void SetTargetAddressType(object packet, ISOTPPacket_TargetAddressType value) { ((IISOTPPacket)packet).TargetAddressType = value; }
        internal static void SetTargetAddress(object packet, ushort value) { ((IISOTPPacket)packet).TargetAddress = value; }
        internal static void SetSourceAddress(object packet, ushort value) { ((IISOTPPacket)packet).SourceAddress = value; }
        internal static void SetServiceId(object packet, byte value) { ((IISOTPPacket)packet).SID = value; }
        internal static void SetData(object packet, object value) { ((IISOTPPacket)packet).data = value; }
        internal static void SetRequest(object exchange, object packet) { ((IGeneralExchangeData)exchange).Request = (IPacket)packet; }
        internal static object CreatePositiveResponse(object packet) { return ((IISOTPPacket)packet).CreateEmptyPositiveResponse(); }
        internal static void SetDataVerificationMask(object packet, object value) { ((IISOTPPacket)packet).IsEqualOption_DataVerificationMask = value; }
        internal static void SetResponse(object exchange, object packet) { ((IGeneralExchangeData)exchange).Response = (IPacket)packet; }
    }
}
