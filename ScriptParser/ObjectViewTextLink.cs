using System.Collections.Generic;
using System.Windows.Forms;
namespace ScriptParser
{
    /// <summary>
    /// Абстракный класс преобразование нодов в контролы.
    /// </summary>
    internal abstract class ObjectViewTextLink
    {
        #region Поля и Свойства.
        /// <summary>
        /// Имя контрола.
        /// </summary>
        protected string name;

        /// <summary>
        /// Список строковых ссылок контрола.
        /// </summary>
        protected List<UIChangeInfo> fields;


        /// <summary>
        /// Нод контрола.
        /// </summary>
        protected Node node;

        /// <summary>
        /// Дочерний элемент.
        /// </summary>
        protected List<ObjectViewTextLink> childs;

        /// <summary>
        /// Родительский элемент.
        /// </summary>
        protected ObjectViewTextLink parent;
        #endregion

        #region Методы.
        /// <summary>
        /// Конструктор.
        /// </summary>
        public ObjectViewTextLink()
        {
            // Both lists are created here so that subclasses can clear and iterate them without
            // null checks. This constructor runs before any subclass constructor body.
            fields = new List<UIChangeInfo>();
            childs = new List<ObjectViewTextLink>();
        }
        /// <summary>
        /// Составляет список ссылок конкретного контрола и его дочерних элементов.
        /// </summary>
        /// <returns>Список ссылок контрола.</returns>
        public virtual List<UIChangeInfo> GetFields()
        {
            return fields;
        }
        /// <summary>
        /// Возвращает текущий контрол.
        /// </summary>
        /// <returns>Текущий контрол.</returns>
        public virtual Control GetControl()
        {
            // Default is no control, so callers must handle null for links that render nothing of
            // their own.
            return null;
        }
        /// <summary>
        /// Формирует текущий список ссылок контрола.
        /// </summary>
        protected virtual void SetFields()
        {
            // Replaces the list instead of appending to it, so after any call it holds exactly one
            // entry: the name, a null value and text.
            fields.Clear();
            fields.Add(new UIChangeInfo(name, null, UIChangeType.text));
        }
        #endregion
        #region Свойства.
        /// <summary>
        /// Получает список дочерних элементов контрола.
        /// </summary>
        public List<ObjectViewTextLink> Childs
        {
            // Returns the live list, so adding to it changes what the child traversals see.
            get { return childs; }
        }
        #endregion

        /// <summary>
        /// Обновляет данные контрола.
        /// </summary>
        public abstract void SetToUI();
        /// <summary>
        /// Обновляет данные контрола в памяти.
        /// </summary>
        public abstract void LoadFromUI();
    }
}
