using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
namespace ScriptParser
{
    /// <summary>
    /// GroupBox.
    /// </summary>
    internal class GroupViewModel: ObjectViewTextLink
    {
        #region Поля и Свойства.
        /// <summary>
        /// GroupBox.
        /// </summary>
        private GroupBox groupBox;

        #endregion

        #region Конструктор.
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="node">Нод Checkbox.</param>
        /// <param name="owner">Поверхность рендеринга.</param>
        /// <param name="parent">Родительский элемент.</param>
        public GroupViewModel(GroupFuncNode node, Control owner, ObjectViewTextLink parent)
        {
            groupBox = new GroupBox();
            groupBox.Size = new Size(node.Width, node.Height);
            groupBox.Location = new Point(node.Left, node.Top);
            groupBox.Text = node.Text.Trim('"');
            SetFields();
            foreach (Node n in node.Nodes)
            {
                ViewModelBuilder.Build(n, this);
            }

            owner.Controls.Add(groupBox);
        }
        #endregion

        #region Методы.
        /// <summary>
        /// Возвращает текущий контрол.
        /// </summary>
        /// <returns>Текущий контрол.</returns>
        public override Control GetControl()
        {
            return groupBox;
        }
        /// <summary>
        /// Составляет список ссылок конкретного контрола и его дочерних элементов.
        /// </summary>
        /// <returns>Список ссылок контрола.</returns>
        public override List<UIChangeInfo> GetFields()
        {
            fields.Clear();
            foreach (ObjectViewTextLink f in childs)
            {
                fields.AddRange(f.GetFields());
            }
            return fields;
        }
        /// <summary>
        /// Перезаписывает данные GroupBox'а.
        /// </summary>
        public override void SetToUI()
        {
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
        #endregion
    }
}
