using System;
using System.Collections.Generic;

using CarExchangeStorageLib;
using IsoTpExchange;
using ResourceStrings;
using ECUTypes = ML2Mini.ECUHelper.ECUType;

namespace EcuProgramming
{
	internal partial class EcuFlashHelper
	{
		/// <summary>
		/// Area byte of the 0x34 frames and of the security access: 0x80 is the program area, as read with 35 [80 ...]
		/// </summary>
		private enum ProtocolCommand : byte
		{
			Program = 0x80,
			Calibration = 0x82,
			Configuration = 0x81
		}

		public EcuFlashHelper(ECUTypes ecuType) : base(ecuType)
		{
			packetBuilder = new IsoTpPacketBuilder(ISOTPPacket_PacketType.ISOTPPacket_PacketType_Request, ISOTPPacket_TargetAddressType.ISOTPPacket_TargetAddressType_Physical);
		}

		/// <summary>
		/// Writes the program area, then the calibration area with its check routine and a cleared configuration block
		/// </summary>
		public override bool GenerateWriteSequence(ref List<IExchangeStorage> sequences, byte[] data, object obj)
		{
			if (sequences == null)
				return false;

			if (!WriteProgramSequence(ref sequences, data, obj))
				return false;

			return WriteCalibrationSequence(ref sequences, data, obj);
		}

		/// <summary>
		/// Security access for the area; the ECU may take the timeout (ms) to answer
		/// </summary>
		private bool UnlockSecurityAccess(IExchangeStorage storage, ProtocolCommand command, int timeout)
		{
			if (!packetBuilder.StoreResponse(storage, 0x27, new byte[] { (byte)command }, new byte[] { (byte)command }, true))
				return false;

			IScriptableExchangeData script = (IScriptableExchangeData)storage.get_Items(storage.count - 1);
			script.SetScriptEventByName(StringTable.GetString(4774), string.Concat(StringTable.GetString(6864), timeout, StringTable.GetString(5480)));

			return true;
		}

		/// <summary>
		/// Memory map of an EMS31xx that OnECUConnected does not know
		/// </summary>
		protected void SetMemoryMap(UInt32 flashEnd, UInt32 calibrationStart, UInt32 calibrationSize, UInt32 programStart, UInt32 programSize)
		{
			this.flashStart = 0;
			this.flashEnd = flashEnd;
			this.calibrationStart = calibrationStart;
			this.calibrationSize = calibrationSize;
			this.programStart = programStart;
			this.programSize = programSize;
		}
	}
}
