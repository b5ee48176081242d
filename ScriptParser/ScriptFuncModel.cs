/*
 * Holds the text of one script function and runs it through a script host. The node's name picks
 * the function kind. Execute hands the script a global object carrying the data bytes plus one
 * named variable per field, evaluates the text, then copies the variables back into the fields and
 * returns the global data. Dispose and the finalizer release any COM objects held in the fields
 * below.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
namespace ScriptParser
{
    /// <summary>
    /// Функция скриптов.
    /// </summary>
    internal class ScriptFuncModel : IDisposable
    {
        /// <summary>
        /// Тип функции скрипта.
        /// </summary>
        private TypeScript type;
        /// <summary>
        /// Скриптовый нод.
        /// </summary>
        private Node node;
        /// <summary>
        /// These three are only released in Dispose and the finalizer; Execute works with its own
        /// local host and global object instead.
        /// </summary>
        private ScriptAPILib.CoScriptHost script;
        private Object execObj;
        private ScriptAPILib.CoGlobal global;
        private string text = string.Empty;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="node">UnknownFuncNode.</param>
        /// <param name="text">Текстовое значение функции.</param>
        public ScriptFuncModel(UnknownFuncNode node, string text)
        {
            this.text = text;
            this.node = node;
            SetType(node);
        }
        /// <summary>
        /// Устанавливает тип скрипта.
        /// </summary>
        /// <param name="node">UnknownFuncNode.</param>
        private void SetType(UnknownFuncNode node)
        {
            // The match is exact and case-sensitive, so a name such as "OnApply" becomes unknown.
            switch (node.Name)
            {
                case "onapply":
                    type = TypeScript.onApply;
                    break;
                case "onshow":
                    type = TypeScript.onShow;
                    break;
                default:
                    type = TypeScript.unknown;
                    break;
            }
        }
        /// <summary>
        /// Тип функии скрипта.
        /// </summary>
        public TypeScript Type
        {
            get { return type; }
        }

        /// <summary>
        /// Выполняет функцию скрипта.
        /// </summary>
        /// <param name="fields">Ссылки контролов (GetFields()): переменные скрипта, задаются до выполнения и читаются после.</param>
        /// <param name="data">Данные микросхемы, их даёт скрипту глобальный объект (global.Data).</param>
        /// <returns>Данные микросхемы после выполнения.</returns>
        public byte[] Execute(List<UIChangeInfo> fields, byte[] data)
        {
            ScriptAPILib.CoScriptHost host = new ScriptAPILib.CoScriptHost();
            ScriptAPILib.CoGlobal globalObject = new ScriptAPILib.CoGlobal();
            // The script reaches the data through the object registered as "global".
            globalObject.Data = data;
            host.AddObject("global", globalObject);
            foreach (UIChangeInfo f in fields)
            {
                host.AddObject(f.name, f.value);
            }
            // Every variable must be added before evaluation so the script can read it. Values are
            // read back only afterward, to pick up what the script assigned.
            host.Evaluate(text, 0);
            foreach (UIChangeInfo f in fields)
            {
                f.value = host.GetValue(f.name);
            }
            // The cast throws InvalidCastException if the script leaves Data as something other
            // than a byte array.
            return (byte[])globalObject.Data;
        }

        /// <summary>
        /// высвобождает память.
        /// </summary>
        public void Dispose()
        {
            if (execObj != null)
            {
                Marshal.ReleaseComObject(execObj);
                execObj = null;
            }
            if (script != null)
            {
                Marshal.ReleaseComObject(script);
                script = null;
            }
            if (global != null)
            {
                Marshal.ReleaseComObject(global);
                global = null;
            }
            // Suppressing finalization keeps the destructor from releasing the same objects a
            // second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Деструктор.
        /// </summary>
        ~ScriptFuncModel()
        {
            // Runs only when Dispose was not called, and repeats its releases.
            if (execObj != null)
            {
                Marshal.ReleaseComObject(execObj);
                execObj = null;
            }
            if (script != null)
            {
                Marshal.ReleaseComObject(script);
                script = null;
            }
            if (global != null)
            {
                Marshal.ReleaseComObject(global);
                global = null;
            }

        }
    }
}
