/*
 * Builds recorded exchange sequences that read and write ECU flash memory for two ECU types.
 * OnECUConnected picks the flash, calibration and program address ranges by ECU type, and the
 * sequence builders read those fields, so it must run first. Each public builder creates a new
 * exchange storage, appends it to the caller's list, and fills it through packetBuilder. After
 * each store call, script events go onto the storage's last item. Writes pass through WriteMemory,
 * which splits the data into blocks and frames each one with an address, a length and a CRC16 from
 * CalculateCrc16.
 */
using System;
using System.Collections.Generic;

using CarExchangeStorageLib;
using IsoTpExchange;
using ResourceStrings;
using ECUTypes = ML2Mini.ECUHelper.ECUType;

namespace EcuProgramming
{
	/// <summary>
	/// Ecu Helper for the EMS3125 and EMS3120
	/// </summary>
	internal partial class EcuFlashHelper : ML2Mini.ECUHelper
	{
		private IsoTpPacketBuilder packetBuilder;
		private UInt32 flashStart;
		private UInt32 flashEnd;
		private UInt32 calibrationStart;
		private UInt32 calibrationSize;
		private UInt32 programStart;
		private UInt32 programSize;

		/// <summary>
		/// A new array is built on every get, so callers may change it without affecting later
		/// calls.
		/// </summary>
		public override ECUFunctions[] ecuFunctions
		{
			get { return new ECUFunctions[] { ECUFunctions.Read, ECUFunctions.Write }; }
		}

		public override string GetProtocolData()
		{
			return ML2Mini.Properties.Resources.EMS31xx_PROT;
		}

		/// <summary>
		/// Returns false only when api is null, and errorMsg is always null. An ECU type not named
		/// in the switch leaves the range fields unchanged.
		/// </summary>
		public override bool OnECUConnected(out string errorMsg)
		{
			errorMsg = null;
			if (api == null)
				return false;

			ECUTypes type = ecuType;

			switch (type)
			{
				case ECUTypes.EMS3125:
					flashStart = 0;
					flashEnd = 0x280000;
					calibrationStart = 0x40000;
					calibrationSize = 0x3F000;
					programStart = 0x80000;
					programSize = 0x1FFE00;
					break;

				case ECUTypes.EMS3120:
					flashStart = 0;
					flashEnd = 0x200000;
					calibrationStart = 0x1C000;
					calibrationSize = 0x20000;
					programStart = 0x40000;
					programSize = 0x13FE00;
					break;
			}

			return true;
		}

		/// <summary>
		/// Queues one request per 0x1000-byte step from address 0 while the address is below
		/// 0x17FFFF. That is 0x180 (384) requests, and the last one starts at 0x17F000.
		/// </summary>
		public bool ReadFlashBlocks(ref List<IExchangeStorage> sequences, object data)
		{
			if (sequences == null)
				return false;

			IExchangeStorage tmp = new CoExchangeStorageClass();

			//Add to Exchange storage
			sequences.Add(tmp);

			for (UInt32 currentAddress = 0; currentAddress < 0x17FFFF; currentAddress += 0x1000)
			{
				byte[] command = new byte[5];
				command[0] = 0x80;
				// Bytes 2, 1 and 0 of the address, in the numbering GetByte uses, fill the three
				// address slots in that order.
				command[1] = GetByte(currentAddress, 2);
				command[2] = GetByte(currentAddress, 1);
				command[3] = GetByte(currentAddress, 0);
				command[4] = 0x10;

				if (!packetBuilder.StoreExchange(tmp, 0x35, command, new byte[0], null, true))
					return false;

				// Reads the storage's last item, which the code treats as the exchange just
				// stored, so the script events attach to this request.
				IScriptableExchangeData script = (IScriptableExchangeData)tmp.get_Items(tmp.count - 1);
				script.SetScriptEventByName(StringTable.GetString(4426), StringTable.GetString(4460) + string.Format(StringTable.GetString(4482), currentAddress) + StringTable.GetString(4500));
				script.SetScriptEventByName(StringTable.GetString(4508), StringTable.GetString(4536));
			}

			return true;
		}

		/// <summary>
		/// Generates an exchange storage sequence that reads the memory space of the ECU
		/// </summary>
		public override bool GenerateReadSequence(ref List<IExchangeStorage> sequences, object data)
		{
			if (sequences == null)
				return false;

			IExchangeStorage tmp = new CoExchangeStorageClass();

			//Add to Exchange storage
			sequences.Add(tmp);

			string[] rangeParts = new string[5];
			rangeParts[0] = StringTable.GetString(4614);
			rangeParts[1] = string.Format(StringTable.GetString(4482), flashStart);
			rangeParts[2] = StringTable.GetString(4684);
			rangeParts[3] = string.Format(StringTable.GetString(4482), flashEnd);
			rangeParts[4] = StringTable.GetString(4746);
			string flashRange = string.Concat(rangeParts);

			// The empty exchange at the start only carries a script event built from the flash
			// range text.
			if (!packetBuilder.StoreEmptyExchange(tmp))
				return false;

			IScriptableExchangeData script = (IScriptableExchangeData)tmp.get_Items(tmp.count - 1);
			script.SetScriptEventByName(StringTable.GetString(4774), StringTable.GetString(4802) + flashRange + StringTable.GetString(4828));

			if (!packetBuilder.StoreExchange(tmp, 0x21, new byte[] { 0xF0 }, new byte[0], null, true))
				return false;

			script = (IScriptableExchangeData)tmp.get_Items(tmp.count - 1);
			script.SetScriptEventByName(StringTable.GetString(4426), StringTable.GetString(4836));

			if (!packetBuilder.StoreExchange(tmp, 0x21, new byte[] { 0xF1 }, new byte[0], null, true))
				return false;

			script = (IScriptableExchangeData)tmp.get_Items(tmp.count - 1);
			script.SetScriptEventByName(StringTable.GetString(4426), StringTable.GetString(4964));

			if (!packetBuilder.StoreExchange(tmp, 0x21, new byte[] { 0xFE }, new byte[0], null, true))
				return false;

			script = (IScriptableExchangeData)tmp.get_Items(tmp.count - 1);
			script.SetScriptEventByName(StringTable.GetString(4426), StringTable.GetString(5092));

			if (!packetBuilder.StoreExchange(tmp, 0x21, new byte[] { 0xFF }, new byte[0], null, true))
				return false;

			script = (IScriptableExchangeData)tmp.get_Items(tmp.count - 1);
			script.SetScriptEventByName(StringTable.GetString(4426), StringTable.GetString(5220));

			// The read covers calibrationStart through the end of the program area. For EMS3125
			// that is 0x40000 to 0x27FDFF, which is 0x23FE00 bytes. That makes 0x23F full 0x1000
			// blocks plus a final block of 0xE00 bytes at 0x27F000.
			uint endAddress = programStart + programSize - 1;
			uint currentAddress = calibrationStart;

			while (currentAddress <= endAddress)
			{
				uint blockSize = 0x1000;
				// Shortens the last block so the read stops at endAddress and does not run past
				// it.
				if (endAddress + 1 - currentAddress < blockSize)
					blockSize = endAddress + 1 - currentAddress;

				if (!packetBuilder.StoreEmptyExchange(tmp))
					return false;

				script = (IScriptableExchangeData)tmp.get_Items(tmp.count - 1);
				script.SetScriptEventByName(StringTable.GetString(4774), string.Concat(new[] {
					StringTable.GetString(5348),
					string.Format(StringTable.GetString(4482), currentAddress),
					StringTable.GetString(5438),
					string.Format(StringTable.GetString(4482), currentAddress + blockSize - 1),
					StringTable.GetString(5480) }));

				if (!packetBuilder.StoreResponse(tmp, 0x35, new byte[] { 0x80 }, new byte[0], true))
					return false;

				script = (IScriptableExchangeData)tmp.get_Items(tmp.count - 1);
				script.SetScriptEventByName(StringTable.GetString(4774), StringTable.GetString(5486));
				script.SetScriptEventByName(StringTable.GetString(4426), StringTable.GetString(5532));
				script.SetScriptEventByName(StringTable.GetString(4508), StringTable.GetString(5914));

				currentAddress += blockSize;
			}

			if (!packetBuilder.StoreEmptyExchange(tmp))
				return false;

			script = (IScriptableExchangeData)tmp.get_Items(tmp.count - 1);
			// data must be a non-null string here. Otherwise the cast or the Replace call throws
			// instead of returning false.
			script.SetScriptEventByName(StringTable.GetString(4774), string.Concat(new[] {
				StringTable.GetString(6434),
				string.Format(StringTable.GetString(4482), flashStart),
				StringTable.GetString(6474),
				string.Format(StringTable.GetString(4482), flashEnd),
				StringTable.GetString(6482),
				((string)data).Replace(StringTable.GetString(1512), StringTable.GetString(1518)),
				StringTable.GetString(6492) }));

			return true;
		}

		/// <summary>
		/// data is indexed by absolute ECU address because programStart is passed as the buffer
		/// offset. The array must therefore hold at least programStart + programSize bytes, which
		/// is 0x27FE00 for EMS3125. With 0x80-byte blocks the program area splits evenly, into
		/// 0x3FFC blocks for EMS3125.
		/// </summary>
		public bool WriteProgramSequence(ref List<IExchangeStorage> sequences, byte[] data, object obj)
		{
			IExchangeStorage tmp = new CoExchangeStorageClass();

			//Add to Exchange storage
			sequences.Add(tmp);

			if (!UnlockSecurityAccess(tmp, ProtocolCommand.Program, 45000))
				return false;

			if (!WriteMemory(tmp, ProtocolCommand.Program, programStart, programStart + programSize - 1, data, programStart, 0x80, false, true))
				return false;

			return true;
		}

		/// <summary>
		/// The steps run in a fixed order: unlock, write, then RunRoutine, then
		/// ClearConfigurationBlock. The calibration data is also indexed by absolute address, and
		/// for EMS3125 it makes 0x7E0 blocks of 0x80 bytes.
		/// </summary>
		public bool WriteCalibrationSequence(ref List<IExchangeStorage> sequences, byte[] data, object obj)
		{
			IExchangeStorage tmp = new CoExchangeStorageClass();

			//Add to Exchange storage
			sequences.Add(tmp);

			if (!UnlockSecurityAccess(tmp, ProtocolCommand.Calibration, 45000))
				return false;

			if (!WriteMemory(tmp, ProtocolCommand.Calibration, calibrationStart, calibrationStart + calibrationSize - 1, data, calibrationStart, 0x80, false, true))
				return false;

			if (!RunRoutine(tmp))
				return false;

			if (!ClearConfigurationBlock(tmp))
				return false;

			return true;
		}

		private bool RunRoutine(IExchangeStorage file)
		{
			// The first request is stored with response checking off. The second, stored with
			// checking on, gets the script events below, and 10000 is joined in as literal text.
			if (!packetBuilder.StoreResponse(file, 0x31, new byte[] { 0x82, 0x00 }, new byte[] { 0x82, 0x01 }, false))
				return false;

			if (!packetBuilder.StoreResponse(file, 0x31, new byte[] { 0x82, 0x01 }, new byte[0], true))
				return false;

			IScriptableExchangeData script = (IScriptableExchangeData)file.get_Items(file.count - 1);
			script.SetScriptEventByName(StringTable.GetString(4774), string.Concat(StringTable.GetString(6864), 10000, StringTable.GetString(5480)));
			script.SetScriptEventByName(StringTable.GetString(4426), StringTable.GetString(6958));

			return true;
		}

		private bool ClearConfigurationBlock(IExchangeStorage file)
		{
			// A zeroed 48-byte buffer is written as one 48-byte block. skipEmptyBlocks is false so
			// the zeros are still sent, and checkResponse is true.
			byte[] emptyConfiguration = new byte[48];

			if (!WriteMemory(file, ProtocolCommand.Configuration, 0, 47, emptyConfiguration, 0, 48, true, false))
				return false;

			IScriptableExchangeData script = (IScriptableExchangeData)file.get_Items(file.count - 1);
			script.SetScriptEventByName(StringTable.GetString(4774), StringTable.GetString(7008));
			script.SetScriptEventByName(StringTable.GetString(4426), StringTable.GetString(7064));
			script.SetScriptEventByName(StringTable.GetString(4508), StringTable.GetString(7064));

			return true;
		}

		/// <summary>
		/// startAddress and endAddress are inclusive, and byteContainerOffset maps startAddress to
		/// its index in byteContainer. Each frame holds the command byte, three address bytes, a
		/// length byte, the data and two CRC bytes, so it is 7 + blockLength bytes long. blockSize
		/// must stay at or below 255 so the length fits in one byte.
		/// </summary>
		private bool WriteMemory(IExchangeStorage storage, ProtocolCommand command, UInt32 startAddress, UInt32 endAddress, byte[] byteContainer, UInt32 byteContainerOffset, UInt32 blockSize, bool checkResponse, bool skipEmptyBlocks)
		{
			UInt32 totalLength = endAddress - startAddress + 1;
			UInt32 sendBytesPartIndex = 0;

			while (sendBytesPartIndex < totalLength)
			{
				UInt32 blockLength = totalLength - sendBytesPartIndex;
				if (blockSize < blockLength)
					blockLength = blockSize;

				bool sendBlock = true;
				// When skipping is on, a block that is all zero is not queued, but the index still
				// advances. Later blocks keep their correct addresses.
				if (skipEmptyBlocks)
				{
					sendBlock = false;
					for (UInt32 i = 0; i < blockLength; i++)
					{
						if (byteContainer[byteContainerOffset + sendBytesPartIndex + i] != 0)
						{
							sendBlock = true;
							break;
						}
					}
				}

				if (sendBlock)
				{
					UInt32 address = startAddress + sendBytesPartIndex;

					byte[] sendBytes = new byte[7 + blockLength];
					sendBytes[0] = (byte)command;
					sendBytes[1] = GetByte(address, 2);
					sendBytes[2] = GetByte(address, 1);
					sendBytes[3] = GetByte(address, 0);
					sendBytes[4] = (byte)blockLength;

					Array.Copy(byteContainer, sendBytesPartIndex + byteContainerOffset, sendBytes, 5L, blockLength);

					// The CRC first takes in the single byte 0x34 from 0xFFFF with no final XOR.
					// It then continues over the frame, leaving out the two trailing CRC bytes,
					// and ends with an XOR by 0xFFFF.
					UInt16 crc = CalculateCrc16(0xFFFF, new byte[] { 0x34 }, 1, 0);
					crc = CalculateCrc16(crc, sendBytes, sendBytes.Length - 2, 0xFFFF);

					// The CRC is placed low-index GetByte part first, followed by part 1.
					sendBytes[sendBytes.Length - 2] = GetByte(crc, 0);
					sendBytes[sendBytes.Length - 1] = GetByte(crc, 1);

					if (!packetBuilder.StoreResponse(storage, 0x34, sendBytes, new byte[] { 0x02 }, checkResponse))
						return false;
				}

				sendBytesPartIndex += blockLength;
			}
			return true;
		}

		/// <summary>
		/// This is a bitwise CRC that shifts right and processes each byte least significant bit
		/// first, using the constant 0x8408. With length 0 it returns initialValue XOR finalXor.
		/// </summary>
		private UInt16 CalculateCrc16(UInt16 initialValue, byte[] data, int length, UInt16 finalXor)
		{
			UInt16 tmp = initialValue;

			// Throws before any computation when length is greater than data.Length.
			for (int i = 0; i < length; i++)
				if (i >= data.Length)
					throw new System.Exception(StringTable.GetString(7112));

			for (int i = 0; i < length; i++)
			{
				byte toCheck = data[i];
				for (int x = 0; x < 8; x++)
				{
					if (((tmp ^ toCheck) & 0x01) != 0)
						tmp = (UInt16)((tmp >> 1) ^ 0x8408);
					else
						tmp >>= 1;

					toCheck >>= 1;
				}
			}

			return (UInt16)(tmp ^ finalXor);
		}
	}
}
