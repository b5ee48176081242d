/*
 * Adds one scriptable exchange item to storage and attaches a script event, under a name from the
 * string table, only when one is given.
 */
using System.Windows.Forms;
using CarAPILib;
using CarExchangeStorageLib;
using ECUConfiguratorLib;
using ScriptAPILib;

namespace ScriptEvents
{
	internal partial class StorageChecker
	{
        public StorageChecker() { }
        public bool AddScriptEvent(IExchangeStorage storage, string scriptEvent)
		{
            CoScriptableExchangeData item;
            item = new CoScriptableExchangeDataClass();
            // An item is added even when the event is null or empty, so storage always gains one
            // entry and the method returns true.
            if (!IsNullOrEmptyText(scriptEvent))
			{
				SetScriptEventByName(item, ResourceStrings.StringTable.GetString(4774), scriptEvent);
			}
            AddExchangeItem(storage, item);
			return true;
		}
        internal static bool IsNullOrEmptyText(object text) { return string.IsNullOrEmpty((string)text); }
        internal static void SetScriptEventByName(object scriptable, object eventName, object scriptEvent) { ((IScriptableExchangeData)scriptable).SetScriptEventByName((string)eventName, (string)scriptEvent); }
        internal static void AddExchangeItem(object storage, object item) { ((IExchangeStorage)storage).AddItem((IExchangeData)item); }
    }
}
