using System.Collections.Generic;
using System.Windows.Forms;
namespace ScriptParser
{
    /// <summary>
    /// Form.
    /// </summary>
    internal class FormViewModel: ObjectViewTextLink
    {
        /// <summary>
        /// Контрол Формы.
        /// </summary>
        private Control control;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="node">Нод Checkbox.</param>
        /// <param name="owner">Поверхность рендеринга.</param>
        /// <param name="parent">Родительский элемент.</param>
        public FormViewModel(FormFuncNode node, Control owner, ObjectViewTextLink parent)
        {
            // The form view model represents the owner surface itself and does not create a new
            // control.
            control = owner;
        }

        /// <summary>
        /// Возвращает текущий контрол.
        /// </summary>
        /// <returns>Текущий контрол.</returns>
        public override Control GetControl()
        {
            return control;
        }

        /// <summary>
        /// Составляет список ссылок конкретного контрола и его дочерних элементов.
        /// </summary>
        /// <returns>Список ссылок контрола.</returns>
        public override List<UIChangeInfo> GetFields()
        {
            // Rebuilt on every call: it is cleared first so repeated calls do not pile up
            // duplicates, then filled in child order. The shared list is returned, not a copy.
            fields.Clear();
            foreach (ObjectViewTextLink f in childs)
            {
                fields.AddRange(f.GetFields());
            }
            return fields;
        }

        /// <summary>
        /// Перезаписывает данные Form.
        /// </summary>
        public override void SetToUI()
        {
            // Only the children are updated, since the form holds no data of its own.
            foreach (ObjectViewTextLink f in childs)
            {
                f.SetToUI();
            }
        }

        /// <summary>
        /// Записывает данные в память.
        /// </summary>
        public override void LoadFromUI()
        {
            foreach (ObjectViewTextLink f in childs)
            {
                f.LoadFromUI();
            }
        }
    }
}
