/*
 * Puts a label and a drop-down list of the node's cases on the owner control and ties the selected
 * index to one field keyed by the node's reference. SetToUI selects the stored index and
 * LoadFromUI stores the current selection back, each only for a non-null text field.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;


namespace ScriptParser
{
    /// <summary>
    /// ComboBox.
    /// </summary>
    internal class ComboBoxViewModel : ObjectViewTextLink
    {

        #region Поля и Свойства.
        /// <summary>
        /// Варианты комбобокса.
        /// </summary>
        private List<string> variants;

        /// <summary>
        /// ComboBox.
        /// </summary>
        private ComboBox comboBox;

        /// <summary>
        /// Label of combobox.
        /// </summary>
        private Label label;

        /// <summary>
        /// Ссылка элемента.
        /// </summary>
        private string refer = string.Empty;
        #endregion

        #region Конструктор.
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="node">Нод Checkbox.</param>
        /// <param name="owner">Поверхность рендеринга.</param>
        /// <param name="parent">Родительский элемент.</param>
        public ComboBoxViewModel(ComboBoxFuncNode node, Control owner, ObjectViewTextLink parent)
        {
            // The fields list must exist before SetFields clears and fills it.
            fields = new List<UIChangeInfo>();
            variants = new List<string>();
            comboBox = new ComboBox();
            name = node.Text;
            refer = node.Ref.ToString();
            SetFields();
            label = new Label();
            label.Location = new System.Drawing.Point(node.Left, node.Top);
            label.Text = name.Trim('"');
            label.Width = (int)(label.Text.Length * label.Font.Size);

            // The list starts where the label ends, at its left plus its estimated width of
            // characters times font size.
            comboBox.Location = new System.Drawing.Point(label.Right, node.Top);
            comboBox.Width = node.Width;
            foreach (string v in node.Cases)
            {
                // Quotes are trimmed from both ends, so "Low" shows as Low; the order of the items
                // fixes the indexes stored in the field.
                comboBox.Items.Add(v.Trim('"'));
            }

            owner.Controls.Add(comboBox);
            owner.Controls.Add(label);
        }
        #endregion

        #region Методы.
        /// <summary>
        /// Формирует список ссылок комбобокса.
        /// </summary>
        protected override void SetFields()
        {
            fields.Clear();
            // Unlike the other inputs, the value starts as a boxed 0, so SetToUI selects the first
            // case right away. With no cases that index is out of range and the setter throws
            // ArgumentOutOfRangeException.
            fields.Add(new UIChangeInfo(refer, 0, UIChangeType.text));
        }
        /// <summary>
        /// Перезаписывает данные комбобокса.
        /// </summary>
        public override void SetToUI()
        {
            foreach (UIChangeInfo f in fields)
            {
                if (f.value != null && f.type == UIChangeType.text)
                {
                    comboBox.SelectedIndex = (int)f.value;
                }
            }
        }

        /// <summary>
        /// Записывает данные в память.
        /// </summary>
        public override void LoadFromUI()
        {
            foreach (UIChangeInfo f in fields)
            {
                if ((f.value != null) && (f.type == UIChangeType.text))
                {
                     // SelectedIndex is -1 when nothing is selected, and that -1 is stored as is.
                     f.value = comboBox.SelectedIndex;
                }
            }
        }
        #endregion
    }
}
