using System.Windows.Forms;
using CarAPILib;
using CarExchangeStorageLib;
using ECUConfiguratorLib;
using ScriptAPILib;
using System.Runtime.CompilerServices;

namespace ScriptEvents
{
	internal partial class StorageChecker
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
        public StorageChecker() { }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddScriptEvent(IExchangeStorage storage, string scriptEvent)
		{
            CoScriptableExchangeData item;
            item = new CoScriptableExchangeDataClass();
            if (!IsNullOrEmptyText(scriptEvent))
			{
				SetScriptEventByName(item, ResourceStrings.StringTable.GetString(4774), scriptEvent);
			}
            AddExchangeItem(storage, item);
			return true;
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsNullOrEmptyText(object text) { return string.IsNullOrEmpty((string)text); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetScriptEventByName(object scriptable, object eventName, object scriptEvent) { ((IScriptableExchangeData)scriptable).SetScriptEventByName((string)eventName, (string)scriptEvent); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddExchangeItem(object storage, object item) { ((IExchangeStorage)storage).AddItem((IExchangeData)item); }
    }
}
