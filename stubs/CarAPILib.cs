// Stands in for CarAPILib, the car adapter maker's COM library: the diagnostics devices (SM, COM, ELM327, ScanMaster CAN
// with its power management), the protocol manager with its security manager, priority sender and connection control,
// the connection's default exchange (KWP2000 / ISO 15765 / script) and its sequence executor with the script host.
// It is a device, plain: connecting needs an attached device; while connected the connection reports its state on each
// keep-alive cycle; an exchange runs a storage item by item on its own thread, raising a step event per item and a
// completion event. The stand-in ECU keeps its flash in memory (erased at first), which the script vocabulary's
// `ecu.read` / `ecu.erase` / `ecu.write` read and change, and so do the memory services of the KWP2000 / ISO-TP requests
// the helpers send (see CoSequenceExecutorClass.Answer); any other request gets the response its packet expects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using CarExchangeStorageLib;

namespace CarAPILib
{
    public enum ConnectionState { cnsNotAvailable, cnsWaitConnection, cnsConnecting, cnsConnected, cnsFailed, cnsDisaster, cnsDisconnected }

    public enum ProtocolType { ptKWP2000, ptISO15765, ptScript }

    public enum DeviceType { dvSMCAN = 1, dvCOM = 2, dvELM327 = 3, dvScanMasterCAN = 5 }

    public enum DeviceFunctionality { dfDiagCAN, dfDiagELM327, dfPowerManagement }

    public delegate void ConnectionStateChangedHandler(ConnectionState state, double progress);

    public delegate void ExchangeStepHandler(CarExchangeStorageLib.IExchangeStorage exchange, object state, uint step, uint sequenceSize);

    public delegate void ExchangeCompleteHandler(CarExchangeStorageLib.IExchangeStorage exchange, object state, bool succeeded);

    public delegate void ValueChangedHandler(int id, object value, double time);

    public interface IProtocolManager
    {
        IPrioritySender PrioritySender { get; }
        ECUConfiguratorLib.IProtocol Protocol { get; }
        ISecurityManager SecurityManager { get; }
        string ErrorDescription { get; }
        bool LoadProtocol(string protocolXml);
        bool AttachDiagnostics(IDiagnosticsDevice device);
        void DetachDiagnostics();
    }

    public interface CoProtocolManager : IProtocolManager { }

    public interface ISecurityManager
    {
        bool AttachDiagnostics(IDiagnosticsDevice device);
        void DetachDiagnostics();
    }

    public interface IPrioritySender
    {
        IConnectionControl ConnectionControl { get; }
    }

    public interface IConnectionControl
    {
        ProtocolType Protocol { get; }
        ConnectionState state { get; }
        IExchange Exchange { get; }
        object CreateDefaultExchange();
        bool Connect();
        void Disconnect();
        event ConnectionStateChangedHandler OnConnectionStateChanged;
    }

    public interface IKWP2000
    {
        uint FunctionalExchangeID { get; }
        uint PhysicalExchangeID { get; }
    }

    public interface IISO15765
    {
        uint FunctionalExchangeID { get; }
        uint PhysicalExchangeID { get; }
    }

    public interface IScript { }

    public interface IExchange
    {
        ISequenceExecutor SequenceExecutor { get; }
        object exchangeStorage { get; }
        event ExchangeStepHandler OnExchangeStep;
        event ExchangeCompleteHandler OnExchangeComplete;
    }

    public interface IKWP2000Exchange
    {
        bool SendKWP2000ECUIdentificationRequest(CarExchangeStorageLib.IExchangeStorage storage, object state, bool synchronous, uint functionalID, uint physicalID);
    }

    public interface IISOTP
    {
        bool SendISO15765DataByIncidentIdentifierRequest(CarExchangeStorageLib.IExchangeStorage storage, object state, bool synchronous, uint functionalID, uint physicalID);
    }

    public interface IScriptExchange
    {
        bool SendScriptDataByIdentifier(CarExchangeStorageLib.IExchangeStorage storage, object state, bool synchronous);
    }

    public interface ISequenceExecutor
    {
        ScriptAPILib.IScriptHost ScriptHost { get; }
        event ValueChangedHandler OnValueChanged;
    }

    public interface CoSequenceExecutor : ISequenceExecutor { }

    public interface IDiagnosticsDevice
    {
        bool AttachDevice(DeviceType deviceType, string deviceName, string deviceParameter);
        void DetachDevice();
        bool IsDeviceFunctionalityAvailableForOpening(DeviceFunctionality functionality);
        void OpenDeviceFunctionality(DeviceFunctionality functionality);
        object CatchInternalDevicePointer(DeviceFunctionality functionality);
        void ReleaseInternalDevicePointer(DeviceFunctionality functionality, object pointer);
    }

    public interface IPowerManagment
    {
        object GetADCValue(string channel);
    }

    /// <summary>A diagnostics device of one type with the functionalities it offers.</summary>
    public abstract class DiagnosticsDevice : IDiagnosticsDevice
    {
        private readonly DeviceType type;
        private readonly DeviceFunctionality[] functionalities;
        private bool attached;

        protected DiagnosticsDevice(DeviceType type, params DeviceFunctionality[] functionalities)
        {
            this.type = type;
            this.functionalities = functionalities;
        }

        /// <summary>The adapter's power management (battery voltage at the OBD socket, 12.6 V until changed).</summary>
        public PowerManagement Power { get; } = new PowerManagement();

        public bool AttachDevice(DeviceType deviceType, string deviceName, string deviceParameter) => attached = deviceType == type;

        public void DetachDevice() => attached = false;

        public bool IsDeviceFunctionalityAvailableForOpening(DeviceFunctionality functionality) => attached && functionalities.Contains(functionality);

        public void OpenDeviceFunctionality(DeviceFunctionality functionality)
        {
            if (!IsDeviceFunctionalityAvailableForOpening(functionality))
                throw new COMException("Functionality " + functionality + " is not available");
        }

        public object CatchInternalDevicePointer(DeviceFunctionality functionality) =>
            IsDeviceFunctionalityAvailableForOpening(functionality) && functionality == DeviceFunctionality.dfPowerManagement ? Power : null;

        public void ReleaseInternalDevicePointer(DeviceFunctionality functionality, object pointer) { }
    }

    public class CoDiagnosticsDevice_SMClass : DiagnosticsDevice
    {
        public CoDiagnosticsDevice_SMClass() : base(DeviceType.dvSMCAN, DeviceFunctionality.dfDiagCAN) { }
    }

    public class CoDiagnosticsDevice_COMClass : DiagnosticsDevice
    {
        public CoDiagnosticsDevice_COMClass() : base(DeviceType.dvCOM, DeviceFunctionality.dfDiagCAN) { }
    }

    public class CoDiagnosticsDevice_ELM327Class : DiagnosticsDevice
    {
        public CoDiagnosticsDevice_ELM327Class() : base(DeviceType.dvELM327, DeviceFunctionality.dfDiagELM327) { }
    }

    public class CoDiagnosticsDevice_ScanMasterCANClass : DiagnosticsDevice
    {
        public CoDiagnosticsDevice_ScanMasterCANClass() : base(DeviceType.dvScanMasterCAN, DeviceFunctionality.dfDiagCAN, DeviceFunctionality.dfPowerManagement) { }
    }

    public class PowerManagement : IPowerManagment
    {
        public double Voltage = 12.6;

        public object GetADCValue(string channel) => channel == "OBD" ? (object)Voltage : null;
    }

    public class CoProtocolManagerClass : CoProtocolManager, IPrioritySender, ISecurityManager
    {
        internal IDiagnosticsDevice device;
        internal ProtocolType protocolType;
        internal readonly Memory ecuFlash = new Memory();
        private readonly ConnectionControl connection;

        public CoProtocolManagerClass()
        {
            connection = new ConnectionControl(this);
        }

        public IPrioritySender PrioritySender => this;
        public IConnectionControl ConnectionControl => connection;
        public ISecurityManager SecurityManager => this;
        public ECUConfiguratorLib.IProtocol Protocol { get; private set; }
        public string ErrorDescription { get; internal set; } = "";

        /// <summary>Loads a protocol definition: &lt;Protocol type='ptScript'&gt; with optional &lt;Parameter id='F0' name='…'/&gt;.</summary>
        public bool LoadProtocol(string protocolXml)
        {
            XElement root = XElement.Parse(protocolXml);
            protocolType = (ProtocolType)Enum.Parse(typeof(ProtocolType), (string)root.Attribute("type"));
            ECUConfiguratorLib.CoProtocolClass protocol = new ECUConfiguratorLib.CoProtocolClass();
            foreach (XElement p in root.Elements("Parameter"))
                protocol.ResponseParameters.Add(new ECUConfiguratorLib.CoResponseParameter { Id = Convert.ToInt32((string)p.Attribute("id"), 16), Name = (string)p.Attribute("name") });
            Protocol = protocol;
            return true;
        }

        public bool AttachDiagnostics(IDiagnosticsDevice device) => (this.device = device) != null;

        public void DetachDiagnostics() => device = null;
    }

    /// <summary>The connection to the ECU through the attached device; it is KWP2000, ISO 15765 and script at once.</summary>
    public class ConnectionControl : IConnectionControl, IKWP2000, IISO15765, IScript
    {
        private readonly CoProtocolManagerClass manager;
        private readonly Exchange exchange;
        private Timer keepAlive;

        internal ConnectionControl(CoProtocolManagerClass manager)
        {
            this.manager = manager;
            exchange = new Exchange(manager, this);
        }

        public ProtocolType Protocol => manager.protocolType;
        public ConnectionState state { get; private set; } = ConnectionState.cnsDisconnected;
        public IExchange Exchange => exchange;
        public uint FunctionalExchangeID => Protocol == ProtocolType.ptISO15765 ? 0x7DFu : 0x33u;
        public uint PhysicalExchangeID => Protocol == ProtocolType.ptISO15765 ? 0x7E0u : 0x10u;
        public event ConnectionStateChangedHandler OnConnectionStateChanged;

        public object CreateDefaultExchange() => exchange;

        /// <summary>Starts connecting; the states follow as events from the connection's thread, and while connected
        /// and idle the connection reports its state on each keep-alive cycle (200 ms).</summary>
        public bool Connect()
        {
            if (manager.device == null)
            {
                manager.ErrorDescription = "No diagnostics device is attached";
                return false;
            }
            state = ConnectionState.cnsConnecting;
            keepAlive?.Dispose();
            keepAlive = new Timer(_ =>
            {
                if (state == ConnectionState.cnsConnecting)
                {
                    Raise(ConnectionState.cnsConnecting, 50);
                    state = ConnectionState.cnsConnected;
                }
                if (state == ConnectionState.cnsConnected && !exchange.Running)
                    Raise(ConnectionState.cnsConnected, 100);
            }, null, 0, 200);
            return true;
        }

        public void Disconnect()
        {
            keepAlive?.Dispose();
            keepAlive = null;
            state = ConnectionState.cnsDisconnected;
            Raise(state, 0);
        }

        private void Raise(ConnectionState s, double progress)
        {
            try
            {
                OnConnectionStateChanged?.Invoke(s, progress);
            }
            catch (Exception)
            {
                // a listener that has gone (a closed window) does not stop the adapter
            }
        }
    }

    /// <summary>The connection's default exchange: runs a storage's items in turn.</summary>
    public class Exchange : IExchange, IKWP2000Exchange, IISOTP, IScriptExchange
    {
        private readonly CoProtocolManagerClass manager;
        private readonly ConnectionControl connection;
        private readonly CoSequenceExecutorClass executor;
        private int running;

        internal Exchange(CoProtocolManagerClass manager, ConnectionControl connection)
        {
            this.manager = manager;
            this.connection = connection;
            executor = new CoSequenceExecutorClass(manager);
        }

        public ISequenceExecutor SequenceExecutor => executor;
        internal bool Running => running != 0;
        public object exchangeStorage { get; private set; } = new CoExchangeStorageClass();
        public event ExchangeStepHandler OnExchangeStep;
        public event ExchangeCompleteHandler OnExchangeComplete;

        public bool SendKWP2000ECUIdentificationRequest(CarExchangeStorageLib.IExchangeStorage storage, object state, bool synchronous, uint functionalID, uint physicalID) => Start(storage, state, synchronous);

        public bool SendISO15765DataByIncidentIdentifierRequest(CarExchangeStorageLib.IExchangeStorage storage, object state, bool synchronous, uint functionalID, uint physicalID) => Start(storage, state, synchronous);

        public bool SendScriptDataByIdentifier(CarExchangeStorageLib.IExchangeStorage storage, object state, bool synchronous) => Start(storage, state, synchronous);

        private bool Start(CarExchangeStorageLib.IExchangeStorage storage, object state, bool synchronous)
        {
            if (connection.state != ConnectionState.cnsConnected)
            {
                manager.ErrorDescription = "Not connected";
                return false;
            }
            if (Interlocked.CompareExchange(ref running, 1, 0) != 0)
            {
                manager.ErrorDescription = "An exchange is running";
                return false;
            }
            exchangeStorage = storage;
            manager.ErrorDescription = "";
            if (synchronous)
                Run(storage, state);
            else
                new Thread(() => Run(storage, state)) { IsBackground = true }.Start();
            return true;
        }

        private void Run(CarExchangeStorageLib.IExchangeStorage storage, object state)
        {
            uint count = storage.count;
            bool succeeded = true;
            for (uint i = 0; i < count && succeeded; i++)
            {
                string error = executor.RunItem(storage.get_Items(i));
                succeeded = error == null;
                if (succeeded)
                {
                    Raise(() => OnExchangeStep?.Invoke(storage, state, i + 1, count));
                }
                else
                {
                    manager.ErrorDescription = "item " + (i + 1) + ": " + error;
                    executor.RunScript(storage.GetScriptEventByName("OnExchangeFailed"));
                }
            }
            running = 0;
            Raise(() => OnExchangeComplete?.Invoke(storage, state, succeeded));
        }

        private static void Raise(Action raise)
        {
            try
            {
                raise();
            }
            catch (Exception)
            {
                // a listener that has gone (a closed window) does not stop the adapter
            }
        }
    }

    /// <summary>Runs an item's script events on the script host, whose `ecu` object sends and keeps the pages.</summary>
    public class CoSequenceExecutorClass : CoSequenceExecutor
    {
        private readonly CoProtocolManagerClass manager;
        private readonly ScriptAPILib.CoScriptHostClass host = new ScriptAPILib.CoScriptHostClass();
        private readonly EcuScriptObject ecu;
        private readonly DateTime start = DateTime.Now;
        private uint download;

        internal CoSequenceExecutorClass(CoProtocolManagerClass manager)
        {
            this.manager = manager;
            ecu = new EcuScriptObject(this, manager.ecuFlash);
            host.AddObject("ecu", ecu);
        }

        public ScriptAPILib.IScriptHost ScriptHost => host;
        public event ValueChangedHandler OnValueChanged;

        /// <summary>Runs one item; null when it went through, else why not.</summary>
        internal string RunItem(IExchangeData item)
        {
            IScriptableExchangeData scriptable = item as IScriptableExchangeData;
            IGeneralExchangeData exchange = (scriptable != null ? scriptable.GetExchangeData() : item) as IGeneralExchangeData;
            try
            {
                ecu.aborted = false;
                RunScript(scriptable?.GetScriptEventByName("OnBeforeSend"));
                if (exchange != null && !ecu.aborted)
                {
                    ecu.lastReply = Answer((Packet)exchange.Request, (Packet)exchange.Response);
                    RunScript(scriptable?.GetScriptEventByName("OnPositiveReply"));
                }
                return ecu.aborted ? "aborted" : null;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>The stand-in ECU's reply to a request. Its memory services work on the flash (24-bit addresses, high byte first):
        /// 31 [02 start end] erases start..end; 34 [address 00 size] opens a download that the following 36 [data] fill;
        /// a longer 34 [area address n data(n) crc] writes its data; 35 [area] uploads the range the script's ecu.progress names.
        /// Any other request gets the response its packet expects.</summary>
        private byte[] Answer(Packet request, Packet expected)
        {
            byte[] data = (byte[])request?.data ?? new byte[0];
            switch (request?.SID)
            {
                case 0x31 when data.Length == 7 && data[0] == 2:
                    manager.ecuFlash.Erase(Address(data, 1), Address(data, 4) - Address(data, 1) + 1);
                    break;
                case 0x34 when data.Length == 7:
                    download = Address(data, 0);
                    break;
                case 0x34:
                    manager.ecuFlash.Write(Address(data, 1), data.Skip(5).Take(data[4]).ToArray());
                    break;
                case 0x36:
                    manager.ecuFlash.Write(download, data);
                    download += (uint)data.Length;
                    break;
                case 0x35:
                    return manager.ecuFlash.Read(ecu.uploadStart, ecu.uploadEnd - ecu.uploadStart + 1);
            }
            return (byte[])expected?.data ?? new byte[0];
        }

        private static uint Address(byte[] data, int at) => (uint)(data[at] << 16 | data[at + 1] << 8 | data[at + 2]);

        internal void RunScript(string script)
        {
            if (!string.IsNullOrEmpty(script))
                host.Evaluate(script, 0);
        }

        /// <summary>A value the protocol defines as a response parameter has been read.</summary>
        internal void SetValue(int id, object value)
        {
            if (manager.Protocol is ECUConfiguratorLib.CoProtocolClass protocol && protocol.ResponseParameters.Any(p => p.Id == id))
                OnValueChanged?.Invoke(id, value, (DateTime.Now - start).TotalSeconds);
        }
    }

    /// <summary>The script object `ecu`: the vocabulary of the exchange scripts.</summary>
    public class EcuScriptObject
    {
        private readonly CoSequenceExecutorClass executor;
        private readonly Memory flash;
        private readonly Dictionary<string, Page> pages = new Dictionary<string, Page>();
        private Memory collected = new Memory();
        private uint cursor;
        internal byte[] lastReply = new byte[0];
        internal bool aborted;
        internal uint uploadStart, uploadEnd;

        internal EcuScriptObject(CoSequenceExecutorClass executor, Memory flash)
        {
            this.executor = executor;
            this.flash = flash;
        }

        public void begin() { }
        public void begin(string mode) { }
        public void end() { }
        public void end(string mode) { }
        public void programmingMode() { }
        public void unlock() { }
        public void next() { }
        public void timeout(double milliseconds) { }
        public void status(string text) { }
        public void data(double value) { }
        public void retry() { }
        // the stand-in ECU never answers "response pending"
        public void repeatWhilePending() { }
        public void abort() => aborted = true;
        public object reply() => lastReply;
        public bool check(object reply) => Memory.Bytes(reply).Length == lastReply.Length;

        public Page page(string name)
        {
            if (!pages.TryGetValue(name, out Page page))
                pages[name] = page = new Page();
            return page;
        }

        public void read(string pageName, double address, double length) => page(pageName).memory.Copy(flash, (uint)address, (uint)length);
        public void erase(string pageName, double address, double length) => flash.Erase((uint)address, (uint)length);
        public void write(string pageName, double address, double length) => flash.Copy(page(pageName).memory, (uint)address, (uint)length);

        public void identification(double id, object reply) => executor.SetValue((int)id, Encoding.ASCII.GetString(Memory.Bytes(reply)));

        /// <summary>Starts collecting an image of the range { start, end } from the replies appended to it; progress(from, to) names the range the next upload (35) covers, which is where its reply goes.</summary>
        public void image(object range)
        {
            collected = new Memory();
            cursor = Convert.ToUInt32(((IDictionary<string, object>)range)["start"]);
        }

        public void progress(double from, double to)
        {
            cursor = uploadStart = (uint)from;
            uploadEnd = (uint)to;
        }

        public void append(object reply)
        {
            byte[] bytes = Memory.Bytes(reply);
            collected.Write(cursor, bytes);
            cursor += (uint)bytes.Length;
        }

        /// <summary>Saves the collected image from start up to (not including) end.</summary>
        public void save(double start, double end, string path) => File.WriteAllBytes(path, collected.Read((uint)start, (uint)(end - start)));
    }

    /// <summary>A page of the script host: memory read from the ECU or loaded from files, saved to files.</summary>
    public class Page
    {
        internal Memory memory = new Memory();

        public void clear() => memory = new Memory();
        public void range(double start, double length) { }
        public bool check(double start, double end) => true;

        /// <summary>Loads length bytes of the file from offset to address.</summary>
        public void load(string path, double offset, double length, double address)
        {
            using (FileStream file = File.OpenRead(path))
            {
                byte[] bytes = new byte[(int)length];
                file.Position = (long)offset;
                file.Read(bytes, 0, bytes.Length);
                memory.Write((uint)address, bytes);
            }
        }

        /// <summary>Writes the segments [address, length, file offset] of the page into one file.</summary>
        public void save(object segments, string path)
        {
            using (FileStream file = File.Create(path))
            {
                foreach (IList segment in (IList)segments)
                {
                    file.Position = Convert.ToInt64(segment[2]);
                    byte[] bytes = memory.Read(Convert.ToUInt32(segment[0]), Convert.ToUInt32(segment[1]));
                    file.Write(bytes, 0, bytes.Length);
                }
            }
        }
    }

    /// <summary>Sparse memory in 4 KB blocks; unwritten bytes read as erased flash (0xFF).</summary>
    public class Memory
    {
        private readonly Dictionary<uint, byte[]> blocks = new Dictionary<uint, byte[]>();

        public byte[] Read(uint address, uint length)
        {
            byte[] bytes = new byte[length];
            for (uint i = 0; i < length; i++)
                bytes[i] = blocks.TryGetValue((address + i) >> 12, out byte[] block) ? block[(address + i) & 0xFFF] : (byte)0xFF;
            return bytes;
        }

        public void Write(uint address, byte[] bytes)
        {
            for (uint i = 0; i < bytes.Length; i++)
            {
                uint at = address + i;
                if (!blocks.TryGetValue(at >> 12, out byte[] block))
                    blocks[at >> 12] = block = Enumerable.Repeat((byte)0xFF, 0x1000).ToArray();
                block[at & 0xFFF] = bytes[i];
            }
        }

        public void Erase(uint address, uint length) => Write(address, Enumerable.Repeat((byte)0xFF, (int)length).ToArray());

        public void Copy(Memory from, uint address, uint length) => Write(address, from.Read(address, length));

        /// <summary>Bytes from a script value: a byte array or an array of numbers.</summary>
        internal static byte[] Bytes(object value) =>
            value as byte[] ?? (value as IEnumerable)?.Cast<object>().Select(Convert.ToByte).ToArray() ?? new byte[0];
    }
}
