#define TRACE

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using CarExchangeStorageLib;
using KwpExchange;
using ResourceStrings;

namespace EcuFlashing
{
	internal class FlashWriter : ML2Mini.ECUHelper
	{
		private object exchangeBuilder;

		public FlashWriter(ML2Mini.ECUHelper.ECUType ecuType) : base(ecuType)
		{
			exchangeBuilder = new KwpExchangeBuilder(KWP2000Packet_PacketType.KWP2000Packet_PacketType_Request);
		}

		public override ML2Mini.ECUHelper.ECUFunctions[] ecuFunctions
		{
			get
			{
				return new ML2Mini.ECUHelper.ECUFunctions[1] { ML2Mini.ECUHelper.ECUFunctions.Write };
			}
		}

		public override string GetProtocolData()
		{
			return (string)GetProtocolResource();
		}

		public override bool GenerateWriteSequence(ref List<IExchangeStorage> sequences, byte[] image, object options)
		{
			if (sequences == null)
			{
				return false;
			}
			sequences.Add(new CoExchangeStorageClass());
			IExchangeStorage storage = sequences[0];
			if (!EraseRange(storage, 0u, 851967u, 15000.0))
			{
				return false;
			}
			if (!WriteRange(storage, 0u, 32767u, image, 0u, 240u))
			{
				return false;
			}
			if (!VerifyChecksum(storage, 0u, 32767u, image, 0u))
			{
				return false;
			}
			if (!WriteRange(storage, 98304u, 851967u, image, 98304u, 240u))
			{
				return false;
			}
			if (!VerifyChecksum(storage, 98304u, 851967u, image, 98304u))
			{
				return false;
			}
			return true;
		}

		private bool EraseRange(IExchangeStorage storage, uint startAddress, uint endAddress, double timeout)
		{
			if (!IsValidRange(startAddress, endAddress))
			{
				return false;
			}
			byte[] request = new byte[7]
			{
				2,
				GetByte(startAddress, 2),
				GetByte(startAddress, 1),
				GetByte(startAddress, 0),
				GetByte(endAddress, 2),
				GetByte(endAddress, 1),
				GetByte(endAddress, 0)
			};
			if (!ExecuteExchange(exchangeBuilder, storage, 49, request, new byte[1] { 2 }, true))
			{
				return false;
			}
			IScriptableExchangeData exchangeData = (IScriptableExchangeData)GetItem(storage, GetItemCount(storage) - 1);
			SetScriptEvent(exchangeData, StringTable.GetString(4774), (string)ConcatText(StringTable.GetString(6864), timeout, StringTable.GetString(5480)));
			if (!ExecuteExchange(exchangeBuilder, storage, 51, new byte[1] { 2 }, new byte[1] { 2 }, true))
			{
				return false;
			}
			exchangeData = (IScriptableExchangeData)GetItem(storage, GetItemCount(storage) - 1);
			SetScriptEvent(exchangeData, StringTable.GetString(4508), StringTable.GetString(7268));
			return true;
		}

		private bool WriteRange(IExchangeStorage storage, uint startAddress, uint endAddress, byte[] data, uint dataOffset, uint blockSize)
		{
			uint length = endAddress - startAddress + 1;
			if (!IsValidRange(startAddress, endAddress))
			{
				return false;
			}
			if (blockSize == 0)
			{
				return false;
			}
			if (254 < blockSize)
			{
				return false;
			}
			byte[] request = new byte[7];
			request[0] = GetByte(startAddress, 2);
			request[1] = GetByte(startAddress, 1);
			request[2] = GetByte(startAddress, 0);
			request[4] = GetByte(length, 2);
			request[5] = GetByte(length, 1);
			request[6] = GetByte(length, 0);
			if (!ExecuteExchange(exchangeBuilder, storage, 52, request, new byte[1] { 254 }, false))
			{
				return false;
			}
			int written = 0;
			while (written < length)
			{
				uint chunkSize = (uint)(length - written);
				if (blockSize < chunkSize)
				{
					chunkSize = blockSize;
				}
				byte[] block = new byte[chunkSize];
				CopyArray(data, written + dataOffset, block, 0L, chunkSize);
				if (!ExecuteExchange(exchangeBuilder, storage, 54, block, new byte[0], false))
				{
					return false;
				}
				written += (int)chunkSize;
			}
			return ExecuteExchange(exchangeBuilder, storage, 55, new byte[0], new byte[0], false);
		}

		private bool VerifyChecksum(IExchangeStorage storage, uint startAddress, uint endAddress, byte[] data, uint dataOffset)
		{
			if (!IsValidRange(startAddress, endAddress))
			{
				return false;
			}
			uint checksum = ComputeCrc(data, dataOffset, endAddress - startAddress + 1);
			byte[] request = new byte[11]
			{
				1,
				GetByte(startAddress, 2),
				GetByte(startAddress, 1),
				GetByte(startAddress, 0),
				GetByte(endAddress, 2),
				GetByte(endAddress, 1),
				GetByte(endAddress, 0),
				GetByte(checksum, 3),
				GetByte(checksum, 2),
				GetByte(checksum, 1),
				GetByte(checksum, 0)
			};
			if (!ExecuteExchange(exchangeBuilder, storage, 49, request, new byte[1] { 1 }, false))
			{
				return false;
			}
			if (!ExecuteExchange(exchangeBuilder, storage, 51, new byte[1] { 1 }, new byte[1] { 1 }, true))
			{
				return false;
			}
			IScriptableExchangeData exchangeData = (IScriptableExchangeData)GetItem(storage, GetItemCount(storage) - 1);
			SetScriptEvent(exchangeData, StringTable.GetString(4508), StringTable.GetString(7268));
			return true;
		}

		private bool IsValidRange(uint startAddress, uint endAddress)
		{
			bool valid = startAddress <= endAddress
				&& endAddress <= 851967u
				&& (startAddress < 32768u || startAddress >= 98304u)
				&& (endAddress < 32768u || endAddress >= 98304u);
			if (!valid)
			{
				WriteTrace(StringTable.GetString(7344));
			}
			return valid;
		}

		public static uint ComputeCrc32(object data, uint offset, uint length)
		{
			if (((Array)data).Length < offset + length)
			{
				throw new Exception(StringTable.GetString(7378));
			}
			uint[] table = new uint[256];
			for (uint n = 0u; n < 256u; n++)
			{
				uint value = n;
				for (int bit = 8; bit > 0; bit--)
				{
					if ((value & 1u) == 1u)
					{
						value = value >> 1 ^ 0xEDB88320u;
					}
					else
					{
						value >>= 1;
					}
				}
				table[n] = value;
			}
			uint crc = uint.MaxValue;
			for (uint i = 0u; i < length; i++)
			{
				crc = crc >> 8 ^ table[((byte[])data)[offset + i] ^ crc & 0xFF];
			}
			return ~crc;
		}

		internal static void RaiseError(object helper, object args)
		{
			((ML2Mini.ECUHelper)helper).FireOnError((ML2Mini.ErrorEventArgs)args);
		}

		internal static object GetProtocolResource()
		{
			return ML2Mini.Properties.Resources.GetM7_9_7Protocol();
		}

		internal static bool ExecuteExchange(object builder, object storage, byte serviceId, object requestData, object responseData, bool scriptable)
		{
			return ((KwpExchangeBuilder)builder).BuildExchange((IExchangeStorage)storage, serviceId, (byte[])requestData, (byte[])responseData, scriptable);
		}

		internal static uint GetItemCount(object storage)
		{
			return ((IExchangeStorage)storage).count;
		}

		internal static object GetItem(object storage, uint index)
		{
			return ((IExchangeStorage)storage).get_Items(index);
		}

		internal static object ConcatText(object first, object second, object third)
		{
			return string.Concat(first, second, third);
		}

		internal static void SetScriptEvent(object item, object eventName, object script)
		{
			((IScriptableExchangeData)item).SetScriptEventByName((string)eventName, (string)script);
		}

		internal static void CopyArray(object source, long sourceIndex, object destination, long destinationIndex, long length)
		{
			Array.Copy((Array)source, sourceIndex, (Array)destination, destinationIndex, length);
		}

		internal static uint ComputeCrc(object data, uint offset, uint length)
		{
			return ComputeCrc32(data, offset, length);
		}

		internal static void WriteTrace(object message)
		{
			Trace.WriteLine((string)message);
		}
	}
}
