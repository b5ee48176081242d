/*
 * Base class for ECU helpers that produce exchange sequences for reading, writing or utility
 * operations. A subclass supplies the protocol XML and the functions it allows. Initialize stores
 * the adapter utilities and loads that protocol into the adapter's protocol manager. It must
 * succeed before the api field or the layout is used. The Generate methods return false unless
 * overridden, and errors reach subscribers through OnError via FireOnError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ML2Mini
{
    /// <summary>
    /// Базовый класс помощников ЭБУ: по образу прошивки строит последовательности обмена.
    /// </summary>
    public abstract class ECUHelper
    {
        /// <summary>
        /// GetLayout matches the ToString name of the chosen value against the ecu attribute, so
        /// renaming a member breaks that lookup.
        /// </summary>
        public enum ECUType
        {
            GROUP_M_opE_17_9_7_op1,
            ME17_9_7_VAZ,
            ME17_9_7_UAZ_M_E3,
            ME17_9_7_UAZ_ME_E3,
            ME17_9_7_UAZ_M_ME_E4,
            ME17_9_7_Repair,
            ME17_9_71,
            M7_9_7,
            GROUP_EMS31xx,
            EMS3120,
            EMS3125,
            EMS3132,
            GROUP_M_opG_7_9_8,
            M7_9_8,
            M7_9_8_Repair,
            GROUP_M74_op5_opCAN,
            M74_orCAN,
            M74_5,
            M74_5_CAN,
            M74_5_Repair,
            GROUP_M75,
            M75,
            M75_Repair,
            GROUP_Mikas12,
            Mikas12,
            Mikas12_Repair,
            GROUP_M86,
            M86_NoProtect,
            M86_Protect,
            M86_Protect_Repair,
            GROUP_Delphi,
            Delphi_MR140,
            Delphi_HV240,
            Delphi_MR140_Repair,
            Delphi_HV240_Repair,
            Delphi_MT05_opdot2,
            Delphi_MT05_opdot2_Repair
        }

        public enum ECUFunctions
        {
            Read,
            Write,
            Utilities
        }

        protected ECUType ecuType;

        protected CarAPIUtilities.CarAPIUtilities api;

        public event EventHandler<ErrorEventArgs> OnError;

        public ECUHelper(ECUType ecuType)
        {
            this.ecuType = ecuType;
        }

        public abstract ECUFunctions[] ecuFunctions { get; }

        public ECUFunctions[] AllowedECUFunctions
        {
            get { return ecuFunctions; }
        }

        public abstract string GetProtocolData();

        /// <summary>Раскладка памяти этого ЭБУ из протокольного XML (элемент с атрибутом ecu = тип ЭБУ).</summary>
        protected XElement GetLayout()
        {
            // Each call parses the protocol text again and searches only the root's direct
            // children; First throws InvalidOperationException when no element's ecu attribute
            // matches.
            return XDocument.Parse(GetProtocolData()).Root.Elements().First(e => (string)e.Attribute("ecu") == ecuType.ToString());
        }

        /// <summary>Связывает помощника с адаптером и загружает в адаптер его протокол; без протокола работать нельзя.</summary>
        public bool Initialize(CarAPIUtilities.CarAPIUtilities utilities)
        {
            api = utilities;
            // Short-circuiting returns false for a null adapter or null protocol before
            // LoadProtocol runs; GetProtocolData is called twice, so it should return the same
            // text both times.
            return api != null && GetProtocolData() != null && api.protocolManager.LoadProtocol(GetProtocolData());
        }

        public virtual bool OnECUConnected(out string errorMsg)
        {
            errorMsg = null;
            return true;
        }

        /// <summary>
        /// The base version returns false and leaves the list untouched; ref lets an override
        /// replace the list itself.
        /// </summary>
        public virtual bool GenerateReadSequence(ref List<CarExchangeStorageLib.IExchangeStorage> sequences, object options)
        {
            return false;
        }

        public virtual bool GenerateWriteSequence(ref List<CarExchangeStorageLib.IExchangeStorage> sequences, byte[] image, object options)
        {
            return false;
        }

        public virtual bool GenerateUtilitiesSequence(ref List<CarExchangeStorageLib.IExchangeStorage> sequences, object options)
        {
            return false;
        }

        internal void FireOnError(ErrorEventArgs e)
        {
            // With no subscribers the error is dropped silently.
            OnError?.Invoke(this, e);
        }

        protected static byte GetByte(uint value, int index)
        {
            // Index 0 gives the least significant byte; for 0x12345678, index 1 shifts by 8 and
            // the cast keeps 0x56.
            return (byte)(value >> (8 * index));
        }
    }
}
