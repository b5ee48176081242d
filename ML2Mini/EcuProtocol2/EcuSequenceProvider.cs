using ECUTypes = ML2Mini.ECUHelper.ECUType;

namespace EcuProtocol2
{
	/// <summary>
	/// Ecu Helper for the EMS3132: the EMS31xx sequences over its own memory map
	/// </summary>
	internal class EcuSequenceProvider : EcuProgramming.EcuFlashHelper
	{
		public EcuSequenceProvider(ECUTypes ecuType) : base(ecuType)
		{
		}

		public override bool OnECUConnected(out string errorMsg)
		{
			if (!base.OnECUConnected(out errorMsg))
				return false;

			SetMemoryMap(0x200000, 0x40000, 0x40000, 0x80000, 0x17FE00);
			return true;
		}
	}
}
