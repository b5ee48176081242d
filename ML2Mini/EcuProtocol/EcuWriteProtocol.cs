/*
 * Builds a list of diagnostic request/response exchanges that reflashes an M7_9_8 ECU from an
 * 851968-byte image. GenerateWriteSequence dispatches on the ECU type to GenerateWriteSequenceM.
 * That method checks the image, may ask the user whether to write every region, then appends
 * erase, download and reset steps to the item at index 0 of the caller's list. EraseMemory and
 * TransferBlock accept only the fixed ranges known to TryGetRegionId and emit packets through the
 * shared packetBuilder. Any failure returns false at once and leaves the steps already appended in
 * place.
 */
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
		/// <summary>
		/// Shared by every step method; it builds physical-address request packets and stores them
		/// with their expected responses.
		/// </summary>
		IsoTpPacketBuilder packetBuilder;

		public EcuWriteProtocol(ECUHelper.ECUType ecuType) : base(ecuType)
		{
			packetBuilder = new IsoTpPacketBuilder(ISOTPPacket_PacketType.ISOTPPacket_PacketType_Request, ISOTPPacket_TargetAddressType.ISOTPPacket_TargetAddressType_Physical);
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

			// 851968 is 0xD0000, so every address from 0x000000 to 0x0CFFFF is also its own offset
			// in the image, which is why each TransferBlock call passes the start address as
			// messageOffset.
			if (size != 851968)
			{
				MessageBox.Show(ML2Mini.Properties.Resources.JLRReadFormatNotEnabled,
									  ML2Mini.Properties.Resources.ERROR);
				return false;
			}

			bool bootUsed = false;
			// Scans the first 0x8000 bytes; if all of them are 0xFF, no prompt is shown and only
			// the 0x0A0000 region is written.
			for (int i = 0; i <= 0x7FFF; i++)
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
				// Any answer other than Yes sets writeAll, which adds the regions at 0x000000,
				// 0x018000 and 0x0C0000.
				if (MessageBox.Show(ML2Mini.Properties.Resources.LoadFromUsage,
									  ML2Mini.Properties.Resources.SHOWINFO,
									  MessageBoxButtons.YesNo) != DialogResult.Yes)
				{
					writeAll = true;
				}
			}

			// Adds a new storage, but all steps are stored in whatever item sits at index 0.
			exchangeMainList.Add(new CoExchangeStorageClass());

			part = exchangeMainList[0];

			if (writeAll)
			{
				if (!EraseMemory(part, 0x000000, 0x007FFF, 10000))
				{
					return false;
				}
				if (!TransferBlock(part, 0x000000, 0x007FFF, message, 0x000000, 0xFE))
				{
					return false;
				}
				if (!EraseMemory(part, 0x018000, 0x09FFFF, 10000))
				{
					return false;
				}
				if (!TransferBlock(part, 0x018000, 0x09FFFF, message, 0x018000, 0xFE))
				{
					return false;
				}
			}

			// The region from 0x0A0000 to 0x0BFFFF is written in every case, between the first two
			// optional regions and the last one.
			if (!EraseMemory(part, 0x0A0000, 0x0BFFFF, 10000))
			{
				return false;
			}
			if (!TransferBlock(part, 0x0A0000, 0x0BFFFF, message, 0x0A0000, 0xFE))
			{
				return false;
			}

			if (writeAll)
			{
				if (!EraseMemory(part, 0x0C0000, 0x0CFFFF, 10000))
				{
					return false;
				}
				if (!TransferBlock(part, 0x0C0000, 0x0CFFFF, message, 0x0C0000, 0xFE))
				{
					return false;
				}
			}

			if (!ResetEcu(part))
			{
				return false;
			}
			return true;
		}

		bool EraseMemory(IExchangeStorage exchangeStorage, uint startAddress, uint endAddress, double maxDelay)
		{
			ushort regionId = 0;
			if (!TryGetRegionId(startAddress, endAddress, ref regionId))
			{
				return false;
			}

			// Service 0x31 carries the two region-id bytes from GetByte with indices 1 then 0, and
			// the expected reply holds the index-1 byte.
			if (!packetBuilder.StoreResponse(exchangeStorage, 0x31,
				new byte[] {
					GetByte(regionId, 1),
					GetByte(regionId, 0)},
				new byte[] { GetByte(regionId, 1) },
				true))
			{
				return false;
			}

			// The erase step is the item that StoreResponse has just appended, so the delay event
			// built from maxDelay attaches to it.
			IScriptableExchangeData eraseItem = (IScriptableExchangeData)exchangeStorage.get_Items(exchangeStorage.count - 1);
			eraseItem.SetScriptEventByName(StringTable.GetString(4774),
				string.Concat(StringTable.GetString(6864), maxDelay, StringTable.GetString(5480)));
			return true;
		}

		bool TransferBlock(IExchangeStorage exchangeStorage, uint startAddress, uint endAddress, byte[] message, uint messageOffset, uint maxPacketSize)
		{
			// The end address is inclusive, so 0x0A0000 to 0x0BFFFF gives 0x20000 bytes.
			uint count = endAddress - startAddress + 1;
			ushort regionId = 0;
			if (!TryGetRegionId(startAddress, endAddress, ref regionId))
			{
				return false;
			}

			// Chunk size must lie in the range 1 to 0xFE; zero would never advance the loop below.
			if (maxPacketSize == 0)
			{
				return false;
			}
			if (maxPacketSize > 0xFE)
			{
				return false;
			}

			// Service 0x34 carries the start address and the count as three bytes each, from
			// GetByte with indices 2, 1, 0, separated by a 0x00 byte.
			if (!packetBuilder.StoreResponse(exchangeStorage, 0x34,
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

			byte[] block;
			uint bytesAdded = 0;
			// For example, 0x8000 bytes in chunks of 0xFE give 129 full 0x36 packets plus one
			// 2-byte packet.
			while (bytesAdded < count)
			{
				uint chunk = count - bytesAdded;
				if (maxPacketSize < chunk)
				{
					chunk = maxPacketSize;
				}
				block = new byte[chunk];
				Array.Copy(message, messageOffset + bytesAdded, block, 0, chunk);
				if (!packetBuilder.StoreResponse(exchangeStorage, 0x36,
					block,
					new byte[] { },
					false))
				{
					return false;
				}
				bytesAdded += chunk;
			}

			// Service 0x37 closes the transfer after the last data packet.
			if (!packetBuilder.StoreResponse(exchangeStorage, 0x37,
				new byte[] { },
				new byte[] { },
				false))
			{
				return false;
			}
			return true;
		}

		bool ResetEcu(IExchangeStorage exchangeStorage)
		{
			// Service 0x11 with subfunction 0x01, queued after all regions are written.
			if (!packetBuilder.StoreResponse(exchangeStorage,
				0x11,
				new byte[] { 0x01 },
				new byte[] { },
				false))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Only four exact start/end pairs succeed; any other pair returns false and leaves
		/// regionId unchanged.
		/// </summary>
		bool TryGetRegionId(uint startAddress, uint endAddress, ref ushort regionId)
		{
			switch (startAddress)
			{
				case 0x000000: 
					if (0x007FFF != endAddress)
						return false;
					regionId = 0;
					return true;
				case 0x018000: 
					if (0x09FFFF != endAddress)
						return false;
					regionId = 1;
					return true;
				case 0x0C0000: 
					if (0x0CFFFF != endAddress)
						return false;
					regionId = 2;
					return true;
				case 0x0A0000: 
					if (0x0BFFFF != endAddress)
						return false;
					regionId = 256;
					return true;
			}
			return false;
		}
	}
}
