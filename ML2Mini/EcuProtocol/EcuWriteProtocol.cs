using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CarExchangeStorageLib;
using IsoTpExchange;
using ML2Mini;
using ResourceStrings;

namespace EcuProtocol
{
	class EcuWriteProtocol : ECUHelper
	{
		IsoTpPacketBuilder flashService;

		public EcuWriteProtocol(ECUHelper.ECUType ecuType) : base(ecuType)
		{
			flashService = new IsoTpPacketBuilder(ISOTPPacket_PacketType.ISOTPPacket_PacketType_Request, ISOTPPacket_TargetAddressType.ISOTPPacket_TargetAddressType_Physical);
		}

		public override ECUHelper.ECUFunctions[] ecuFunctions
		{
			get
			{
				return new ECUHelper.ECUFunctions[] { ECUFunctions.Write };
			}
		}

		public override string GetProtocolData()
		{
			return ML2Mini.Properties.Resources._7_9_8_PROT;
		}

		public override bool GenerateWriteSequence(ref List<IExchangeStorage> exchangeMainList, byte[] data, object settings)
		{
			if (exchangeMainList == null)
			{
				return false;
			}

			switch (ecuType)
			{
				case ECUHelper.ECUType.M7_9_8: 
					return GenerateWriteSequenceM(ref exchangeMainList, data);
				default:
					return false;
			}
		}
		bool GenerateWriteSequenceM(ref List<IExchangeStorage> exchangeMainList, byte[] message)
		{
			IExchangeStorage part;

			if (exchangeMainList == null)
			{
				return false;
			}

			uint size = (uint)message.Length;

			if (size != 851968)
			{
				MessageBox.Show(ML2Mini.Properties.Resources.JLRReadFormatNotEnabled,
									  ML2Mini.Properties.Resources.ERROR);
				return false;
			}

			bool bootUsed = false;
			for (int i = 0; i < 0x7FFF; i++)
			{
				if (message[i] != 0xFF)
				{
					bootUsed = true;
					break;
				}
			}

			bool writeAll = false;
			if (bootUsed)
			{
				if (MessageBox.Show(ML2Mini.Properties.Resources.LoadFromUsage,
									  ML2Mini.Properties.Resources.SHOWINFO,
									  MessageBoxButtons.YesNo) != DialogResult.Yes)
				{
					writeAll = true;
				}
			}

			exchangeMainList.Add(new CoExchangeStorageClass());

			part = exchangeMainList[0];

			if (writeAll)
			{
				if (!EraseMemory(part, 0x000000, 0x007FFF, 10000))
				{
					return false;
				}
				if (!ExchangeStorageAddBytes(part, 0x000000, 0x007FFF, message, 0x000000, 0xFE))
				{
					return false;
				}
				if (!EraseMemory(part, 0x018000, 0x09FFFF, 10000))
				{
					return false;
				}
				if (!ExchangeStorageAddBytes(part, 0x018000, 0x09FFFF, message, 0x018000, 0xFE))
				{
					return false;
				}
			}

			if (!EraseMemory(part, 0x0A0000, 0x0BFFFF, 10000))
			{
				return false;
			}
			if (!ExchangeStorageAddBytes(part, 0x0A0000, 0x0BFFFF, message, 0x0A0000, 0xFE))
			{
				return false;
			}

			if (writeAll)
			{
				if (!EraseMemory(part, 0x0C0000, 0x0CFFFF, 10000))
				{
					return false;
				}
				if (!ExchangeStorageAddBytes(part, 0x0C0000, 0x0CFFFF, message, 0x0C0000, 0xFE))
				{
					return false;
				}
			}

			if (!ConnectDisconnect(part))
			{
				return false;
			}
			return true;
		}

		bool EraseMemory(IExchangeStorage exchangeStorage, uint startAddress, uint endAddress, double maxDelay)
		{
			ushort regionId = 0;
			if (!AddressConverter(startAddress, endAddress, ref regionId))
			{
				return false;
			}

			if (!flashService.StoreResponse(exchangeStorage, 0x31,
				new byte[] {
					GetByte(regionId, 1),
					GetByte(regionId, 0)},
				new byte[] { GetByte(regionId, 1) },
				true))
			{
				return false;
			}

			IScriptableExchangeData dataWrite = (IScriptableExchangeData)exchangeStorage.get_Items(exchangeStorage.count - 1);
			dataWrite.SetScriptEventByName((string)StringTable.GetString(4774),
				string.Concat(StringTable.GetString(6864), maxDelay, StringTable.GetString(5480)));
			return true;
		}

		bool ExchangeStorageAddBytes(IExchangeStorage exchangeStorage, uint startAddress, uint endAddress, byte[] message, uint messageOffset, uint bytesToAdd)
		{
			uint count = endAddress - startAddress + 1;
			ushort value = 0;
			if (!AddressConverter(startAddress, endAddress, ref value))
			{
				return false;
			}

			if (bytesToAdd == 0)
			{
				return false;
			}
			if (bytesToAdd > 0xFE)
			{
				return false;
			}

			if (!flashService.StoreResponse(exchangeStorage, 0x34,
				new byte[] {
                    GetByte(startAddress, 2),
                    GetByte(startAddress, 1),
                    GetByte(startAddress, 0),
                    0x00,
                    GetByte(count, 2),
                    GetByte(count, 1),
                    GetByte(count, 0)},
				new byte[] { 0xFE },
				false))
			{
				return false;
			}

			byte[] m_verify;
			uint tx_bytesAdded = 0;
			while (tx_bytesAdded < count)
			{
				uint chunk = count - tx_bytesAdded;
				if (bytesToAdd < chunk)
				{
					chunk = bytesToAdd;
				}
				m_verify = new byte[chunk];
				Array.Copy(message, messageOffset + tx_bytesAdded, m_verify, 0, chunk);
				if (!flashService.StoreResponse(exchangeStorage, 0x36,
					m_verify,
					new byte[] { },
					false))
				{
					return false;
				}
				tx_bytesAdded += chunk;
			}

			if (!flashService.StoreResponse(exchangeStorage, 0x37,
				new byte[] { },
				new byte[] { },
				false))
			{
				return false;
			}
			return true;
		}

		bool ConnectDisconnect(IExchangeStorage exchangeStorage)
		{
			if (!flashService.StoreResponse(exchangeStorage,
				0x11,
				new byte[] { 0x01 },
				new byte[] { },
				false))
			{
				return false;
			}
			return true;
		}

		bool AddressConverter(uint startAddress, uint endAddress, ref ushort m_region_id)
		{
			switch (startAddress)
			{
				case 0x000000: 
					if (0x007FFF != endAddress)
						return false;
					m_region_id = 0;
					return true;
				case 0x018000: 
					if (0x09FFFF != endAddress)
						return false;
					m_region_id = 1;
					return true;
				case 0x0C0000: 
					if (0x0CFFFF != endAddress)
						return false;
					m_region_id = 2;
					return true;
				case 0x0A0000: 
					if (0x0BFFFF != endAddress)
						return false;
					m_region_id = 256;
					return true;
			}
			return false;
		}
	}
}
