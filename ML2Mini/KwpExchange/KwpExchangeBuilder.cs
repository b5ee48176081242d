using CarExchangeStorageLib;
using System.Windows.Forms;
using ScriptAPILib;

namespace KwpExchange
{
    class KwpExchangeBuilder
    {
        private KWP2000Packet_PacketType _type;
        private bool _encProtByteOffset;

        public KwpExchangeBuilder(KWP2000Packet_PacketType type)
        {
            _type = type;
        }

        public KwpExchangeBuilder(KWP2000Packet_PacketType type, bool useAdditionalLength)
        {
            _type = type;
            _encProtByteOffset = useAdditionalLength;
        }

        public bool BuildExchange(IExchangeStorage storage, byte sid, byte[] requestData, byte[] responseData, bool scriptable)
        {
            return BuildExchange(storage, sid, requestData, responseData, null, scriptable);
        }

        public bool BuildExchange(IExchangeStorage storage, byte sid, byte[] requestData, byte[] responseData, byte[] verificationMask, bool scriptable)
        {
            if (scriptable == true)
            {
                CoScriptableExchangeData _addParam = new CoScriptableExchangeDataClass();
                _addParam.exchangeData = CreateExchangeData(sid, requestData, responseData, verificationMask);
                storage.AddItem((IExchangeData)_addParam);
            }
            else
            {
                storage.AddItem(CreateExchangeData(sid, requestData, responseData, verificationMask));
            }

            return true;
        }

        public IExchangeData CreateExchangeData(byte sid, byte[] requestData, byte[] responseData, byte[] verificationMask)
        {
            CoExchangeData _Packet = new CoExchangeDataClass();
            CoKWP2000Packet _KWP2000PacketRequest = new CoKWP2000PacketClass();

            _KWP2000PacketRequest.KWP2000Type = _type;
            _KWP2000PacketRequest.SID = sid;

            if (_encProtByteOffset == true)
            {
                _KWP2000PacketRequest.UseAdditionalLength = true;
            }

            if (requestData != null)
            {
                _KWP2000PacketRequest.data = requestData;
                _Packet.Request = _KWP2000PacketRequest;
            }

            if (responseData != null)
            {
                CoKWP2000Packet _KWP2000PacketResponse = (CoKWP2000Packet)_KWP2000PacketRequest.CreateEmptyPositiveResponse();
                _KWP2000PacketResponse.data = responseData;

                if (verificationMask != null)
                {
                    _KWP2000PacketResponse.IsEqualOption_DataVerificationMask = verificationMask;
                }

                _Packet.Response = _KWP2000PacketResponse;
            }

            return _Packet;
        }
    }
}
