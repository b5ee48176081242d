/*
 * Puts a check box and a separate label on the owner control and ties them to one field keyed by
 * the node's reference. SetToUI turns a nonzero int field value into a checked state and zero into
 * unchecked. LoadFromUI writes the state back as 1 or 0. Both skip a field whose value is still
 * null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
namespace ScriptParser
{
    /// <summary>
    /// Checkbox.
    /// </summary>
    internal class CheckBoxViewModel: ObjectViewTextLink
    {
        /// <summary>
        /// Квадрат флага CheckBox.
        /// </summary>
        private const int checkRectangleWidth = 14;

        #region Поля и Свойства.
        /// <summary>
        /// CheckBox.
        /// </summary>
        private CheckBox checkBox;

        /// <summary>
        /// Label check box'а.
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
        public CheckBoxViewModel(CheckBoxFuncNode node, Control owner, ObjectViewTextLink parent)
        {
            // The list must exist before SetFields, which clears and fills it.
            fields = new List<UIChangeInfo>();
            checkBox = new CheckBox();
            name = node.Text;
            refer = node.Ref.ToString();
            SetFields();

            checkBox.Location = new System.Drawing.Point(node.Left, node.Top);
            checkBox.AutoSize = true;
            label = new Label();
            // The label starts 14 pixels right of the box's left edge, beside the square, because
            // the box itself is given no text.
            label.Location = new System.Drawing.Point(checkBox.Left + checkRectangleWidth, checkBox.Top);
            label.Text = name.Trim('"');
            // Width estimate is characters times font size in points, e.g. 10 characters at 8.25
            // gives (int)82.5 = 82 pixels.
            label.Width = (int)(label.Text.Length * label.Font.Size);

            owner.Controls.Add(checkBox);
            owner.Controls.Add(label);
        }
        #endregion

        #region Методы.
        /// <summary>
        /// Формирует список ссылок CheckBox.
        /// </summary>
        protected override void SetFields()
        {
            fields.Clear();
            // The value starts null, so SetToUI and LoadFromUI leave this field alone until
            // something stores a value in it.
            fields.Add(new UIChangeInfo(refer, null, UIChangeType.text));
        }
        /// <summary>
        /// Перезаписывает данные CheckBox'а.
        /// </summary>
        public override void SetToUI()
        {
            foreach (UIChangeInfo f in fields)
            {
                if (f.value != null && f.type == UIChangeType.text)
                {
                    // Unboxing needs a boxed int; any other type throws InvalidCastException. Any
                    // nonzero number, such as 2 or -1, counts as checked.
                    if ((int)f.value != 0)
                    {
                        checkBox.CheckState = CheckState.Checked;
                    }
                    else
                    {
                        checkBox.CheckState = CheckState.Unchecked;
                    }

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
                // Unlike SetToUI this does not test the field type, so every non-null field gets 1
                // or 0.
                if (f.value!=null)
                {
                    if (checkBox.CheckState == CheckState.Checked)
                    {
                        f.value = 1;
                    }
                    else
                    {
                        f.value = 0;
                    }

                }
            }
        } 
        #endregion
    }
}
