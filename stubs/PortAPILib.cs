// Stand-in for PortAPILib.CoSiDeviceClass, the vendor's COM class over the USB EEPROM adapter and its driver
// (compiled off Windows in place of the [ComImport] class in PortAPILib/CoSiDeviceClass.cs). One adapter with a chip in its socket: it answers
// the TaltaLia commands (0x82 adapter control, 0x83 config, 0x84 init, 0x85 read, 0x86/0x87 write, 0x89 deinit)
// over an in-memory EEPROM, checks and sends CRC-16/XMODEM, and loops its PRE-line UART back.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace PortAPILib
{
	public class CoSiDeviceClass : ISiDevice, CoSiDevice
	{
		// The adapter is one device on the bus: every CoSiDeviceClass object talks to the same one.
		static readonly object adapter = new object();
		static ushort session;
		static byte[] config;
		static bool initialized, power, pre;
		static readonly Dictionary<int, byte[]> memory = new Dictionary<int, byte[]>();
		static readonly Queue<byte> preLine = new Queue<byte>();

		const string serial = "V0034001";
		const byte firmware = 0x34;
		static readonly ushort productionDate = 21 | (3 << 7) | (15 << 11);   // 15/03/21
		static readonly ushort inventoryNumber = 1234;
		static readonly Guid deviceGuid = new Guid("5D1F3A52-7C1E-4B7A-9E0B-2A6C1F0E3B11");

		bool opened;

		public virtual string SerialByIndex(uint index) { return index == 0 ? serial : string.Empty; }

		public virtual string LinkNameByIndex(uint index) { return index == 0 ? "USB\\" + serial : string.Empty; }

		public virtual void Open(string Serial, string guid, bool waitDevice) { opened = true; }

		public virtual void Close() { opened = false; }

		public virtual bool Connected { get { return opened; } }

		public virtual bool Opened { get { return opened; } }

		public virtual object guid { get { return deviceGuid.ToString("B"); } }

		public virtual void Exchange(byte bRequest, ushort wValue, ushort wIndex, ref object data, ref object rxData, double rxTimeout)
		{
			if (!opened)
				throw new COMException("Device is not open");
			if (!(data is byte[]) && (bRequest == 0x83 || bRequest == 0x85 || bRequest == 0x86 || bRequest == 0x87))
				throw new COMException("Type mismatch", unchecked((int)0x80020005));
			lock (adapter)
				rxData = Answer(bRequest, wValue, wIndex, data as byte[]);
		}

		static byte[] Answer(byte cmd, ushort wValue, ushort wIndex, byte[] tx)
		{
			byte[] add = null;
			ushort err = 0;
			if (cmd != 0x82 && cmd != 0x83 && (wIndex == 0 || wIndex != session))
				err = 0x81;
			else
				switch (cmd)
				{
					case 0x82: return Control((byte)wValue, (byte)(wValue >> 8), wIndex);
					case 0x83: err = Configure(wIndex, tx); break;
					case 0x84: initialized = true; break;
					case 0x85: err = Read(wValue, tx, out add); break;
					case 0x86:
					case 0x87: err = Write(wValue, tx, cmd == 0x87, out add); break;
					case 0x89: session = 0; initialized = false; config = null; return Reply(cmd, 0, wIndex, null);
					default: err = 0x10; break;
				}
			return Reply(cmd, err, session, add);
		}

		static byte[] Reply(byte cmd, ushort err, ushort sid, byte[] add)
		{
			int n = add == null ? 0 : add.Length;
			byte[] r = new byte[7 + n];
			r[0] = cmd;
			r[1] = (byte)err; r[2] = (byte)(err >> 8);
			r[3] = (byte)sid; r[4] = (byte)(sid >> 8);
			r[5] = (byte)n; r[6] = (byte)(n >> 8);
			if (n > 0)
				Array.Copy(add, 0, r, 7, n);
			return r;
		}

		static byte Status { get { return (byte)((power ? 1 : 0) | (pre ? 0x20 : 0)); } }

		static byte[] Control(byte sub, byte param, ushort wIndex)
		{
			ushort err = 0;
			byte value = 0;
			bool needsSession = sub != 0x24 && sub != 0x85 && sub != 0x8A;
			if (needsSession && (wIndex == 0 || wIndex != session))
				err = 0x81;
			else
				switch (sub)
				{
					case 0x24: value = firmware; break;
					case 0x85: return Reply(0x82, 0, session, new byte[] { (byte)productionDate, (byte)(productionDate >> 8) });
					case 0x8A: return Reply(0x82, 0, session, new byte[] { (byte)inventoryNumber, (byte)(inventoryNumber >> 8) });
					case 0x3D: break;
					case 0x51: power = true; value = (byte)Math.Round(param * 0.0195 / 0.02353); break;
					case 0x52: power = false; break;
					case 0x54: pre = true; break;
					case 0x58: pre = false; break;
					case 0x62: preLine.Enqueue(param); break;
					case 0x61:
						preLine.Enqueue(param);
						value = preLine.Dequeue();
						break;
					case 0x64:
						if (preLine.Count == 0) { err = 0x61; value = 0xFF; }
						else value = preLine.Dequeue();
						break;
					default: err = 0x79; break;
				}
			return Reply(0x82, err, session, new byte[] { Status, value });
		}

		static ushort Configure(ushort sid, byte[] cfg)
		{
			if (session != 0 || sid == 0)
				return 0x81;
			if (Array.IndexOf(new byte[] { 0x11, 0x12, 0x13, 0x14, 0x21, 0x22, 0x24, 0x25, 0x41, 0x42, 0x43, 0x44, 0x45, 0x46, 0x81 }, cfg[0]) < 0)
				return 0x12;
			if (cfg[9] < 1 || cfg[9] > 6)
				return 0x86;
			config = cfg;
			session = sid;
			initialized = false;
			return 0;
		}

		static bool WordMode { get { return config[0] == 0x11 || config[0] == 0x13; } }

		static byte[] Chip()
		{
			int size = ((config[3] << 8) | config[2]) + 1;
			if (WordMode)
				size *= 2;
			int key = (config[0] << 24) | size;
			byte[] mem;
			if (!memory.TryGetValue(key, out mem))
			{
				mem = new byte[size];
				for (int i = 0; i < size; i++)
					mem[i] = 0xFF;
				memory[key] = mem;
			}
			return mem;
		}

		static ushort Read(ushort address, byte[] tx, out byte[] add)
		{
			add = null;
			if (!initialized)
				return 0x82;
			if (tx == null || tx.Length != 4 || Crc(tx, 2) != (tx[2] | (tx[3] << 8)))
				return 0x80;
			int len = tx[0] | (tx[1] << 8);
			int addr = WordMode ? address * 2 : address;
			byte[] mem = Chip();
			if (addr + len > mem.Length)
				return 0x22;
			add = new byte[len + 2];
			Array.Copy(mem, addr, add, 0, len);
			ushort crc = Crc(add, len);
			add[len] = (byte)crc;
			add[len + 1] = (byte)(crc >> 8);
			return 0;
		}

		static ushort Write(ushort address, byte[] tx, bool verify, out byte[] add)
		{
			add = null;
			if (!initialized)
				return 0x82;
			if (tx == null || tx.Length < 3 || Crc(tx, tx.Length - 2) != (tx[tx.Length - 2] | (tx[tx.Length - 1] << 8)))
				return 0x80;
			int len = tx.Length - 2;
			int addr = WordMode ? address * 2 : address;
			byte[] mem = Chip();
			if (addr + len > mem.Length)
				return 0x22;
			Array.Copy(tx, 0, mem, addr, len);
			if (verify)
			{
				int bad = 0;
				for (int i = 0; i < len; i++)
					if (mem[addr + i] != tx[i])
						bad++;
				add = new byte[] { (byte)bad, (byte)(bad >> 8) };
			}
			return 0;
		}

		static ushort Crc(byte[] data, int length)
		{
			ushort crc = 0;
			for (int i = 0; i < length; i++)
			{
				crc ^= (ushort)(data[i] << 8);
				for (int bit = 0; bit < 8; bit++)
					crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
			}
			return crc;
		}
	}
}
