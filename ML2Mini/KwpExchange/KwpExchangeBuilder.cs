/*
 * Turns a service ID and its request and response bytes into KWP2000 exchange records and adds
 * them to an exchange storage. The packet type and the additional-length flag are fixed per
 * builder, so every packet from one instance shares them. BuildExchange gets the record from
 * CreateExchangeData, optionally wraps it in a scriptable container, and then stores it.
 */
using CarExchangeStorageLib;
using System.Windows.Forms;
using ScriptAPILib;

namespace KwpExchange
{
    class KwpExchangeBuilder
    {
        private KWP2000Packet_PacketType _type;
        private bool _useAdditionalLength;

        public KwpExchangeBuilder(KWP2000Packet_PacketType type)
        {
            _type = type;
        }

        public KwpExchangeBuilder(KWP2000Packet_PacketType type, bool useAdditionalLength)
        {
            _type = type;
            _useAdditionalLength = useAdditionalLength;
        }

        public bool BuildExchange(IExchangeStorage storage, byte sid, byte[] requestData, byte[] responseData, bool scriptable)
        {
            return BuildExchange(storage, sid, requestData, responseData, null, scriptable);
        }

        /// <summary>
        /// Always returns true, so the result never reports whether storage accepted the item. A
        /// null verificationMask stores the response without a mask.
        /// </summary>
        public bool BuildExchange(IExchangeStorage storage, byte sid, byte[] requestData, byte[] responseData, byte[] verificationMask, bool scriptable)
        {
            if (scriptable == true)
            {
                // The plain record goes into the wrapper's exchangeData, and the wrapper itself is
                // what gets stored.
                CoScriptableExchangeData _scriptableData = new CoScriptableExchangeDataClass();
                _scriptableData.exchangeData = CreateExchangeData(sid, requestData, responseData, verificationMask);
                storage.AddItem((IExchangeData)_scriptableData);
            }
            else
            {
                storage.AddItem(CreateExchangeData(sid, requestData, responseData, verificationMask));
            }

            return true;
        }

        public IExchangeData CreateExchangeData(byte sid, byte[] requestData, byte[] responseData, byte[] verificationMask)
        {
            CoExchangeData _exchangeData = new CoExchangeDataClass();
            CoKWP2000Packet _KWP2000PacketRequest = new CoKWP2000PacketClass();

            _KWP2000PacketRequest.KWP2000Type = _type;
            _KWP2000PacketRequest.SID = sid;

            if (_useAdditionalLength == true)
            {
                _KWP2000PacketRequest.UseAdditionalLength = true;
            }

            // With null requestData no Request is set, but the packet's type and SID still serve
            // as the base for the response built below.
            if (requestData != null)
            {
                _KWP2000PacketRequest.data = requestData;
                _exchangeData.Request = _KWP2000PacketRequest;
            }

            if (responseData != null)
            {
                CoKWP2000Packet _KWP2000PacketResponse = (CoKWP2000Packet)_KWP2000PacketRequest.CreateEmptyPositiveResponse();
                _KWP2000PacketResponse.data = responseData;

                // The mask is applied only when there is a response to attach it to.
                if (verificationMask != null)
                {
                    _KWP2000PacketResponse.IsEqualOption_DataVerificationMask = verificationMask;
                }

                _exchangeData.Response = _KWP2000PacketResponse;
            }

            return _exchangeData;
        }
    }
}
