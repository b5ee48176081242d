using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;
using System.Drawing;

namespace ScriptParser
{
    /// <summary>
    /// Поле ввода.
    /// </summary>
    internal class HexBoxViewModel : ObjectViewTextLink
    {

        #region Поля и Свойства.
        /// <summary>
        /// Поле ввода.
        /// </summary>
        private TextBox hexBox;

        /// <summary>
        /// Label.
        /// </summary>
        private Label label;

        /// <summary>
        /// Ссылка элемента.
        /// </summary>
        private string refer;

        /// <summary>
        /// Количество символов в поле ввода.
        /// </summary>
        private int count;
        #endregion

        #region Конструктор.
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="node">Нод Checkbox.</param>
        /// <param name="owner">Поверхность рендеринга.</param>
        /// <param name="parent">Родительский элемент.</param>
        public HexBoxViewModel(HexDigitFuncNode node, Control owner, ObjectViewTextLink parent)
        {
            fields = new List<UIChangeInfo>();
            hexBox = new TextBox();
            label = new Label();
            count = node.SymbolsCount;
            name = node.Text;
            refer = node.Ref.ToString();

            SetFields();

            hexBox.Location = new Point(node.Left, node.Top);
            label.Text = name.Trim('"');
            label.AutoSize = true;
            label.Width = (int)(label.Text.Length * label.Font.Size);
            label.Location = new Point(hexBox.Left - label.Width, hexBox.Top);

            owner.Controls.Add(hexBox);
            owner.Controls.Add(label);
        }
        #endregion

        #region Методы.
        /// <summary>
        /// Формирует список ссылок Поля ввода.
        /// </summary>
        protected override void SetFields()
        {
            fields.Clear();
            fields.Add(new UIChangeInfo(refer, null, UIChangeType.text));
        }
        /// <summary>
        /// Перезаписывает данные поля ввода.
        /// </summary>
        public override void SetToUI()
        {
            foreach (UIChangeInfo f in fields)
            {
                if (f.value != null && f.type == UIChangeType.text)
                {
                    hexBox.Text =((int)f.value).ToString("X");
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
                if (f.value != null && f.type == UIChangeType.text)
                {
                    f.value = int.Parse(hexBox.Text, NumberStyles.HexNumber);
                }
            }
        } 
        #endregion
    }
}
