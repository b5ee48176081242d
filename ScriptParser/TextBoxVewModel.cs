/*
 * Shows one labelled input box for a script node and moves its value between the TextBox and a
 * list of UIChangeInfo entries. The constructor places the TextBox at the node's position, puts
 * the label just to its left and calls SetFields to register a single text entry keyed by the
 * node's Ref. SetToUI copies non-null entry values into the control, and LoadFromUI reads the
 * control back into those same entries. Because both skip null values, an entry is only read back
 * after a non-null value has been given to it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace ScriptParser
{
    class TextBoxVewModel : ObjectViewTextLink
    {

        TextBox textBox;
        Label label;
        public TextBoxVewModel(DigitFuncNode node, Control owner, ObjectViewTextLink parent)
        {
            fields = new List<UIChangeInfo>();
            textBox = new TextBox();
            label = new Label();
            label.Text = node.Text.Trim('\"');

            textBox.Width = node.Width;
            textBox.Location = new System.Drawing.Point(node.Left, node.Top);

            // позиционируем метку слева от рамки, прижимаясь к ней
            // и делая её размер соответствующим размеру содеражимого
            label.AutoSize = true;
            
            // The label width is estimated as character count times font size in points; for
            // example, 10 characters at 8.25 give (int)82.5 = 82, so the label starts 82 pixels
            // left of the box.
            label.Width = (int)(label.Text.Length * label.Font.Size);
            label.Location = new System.Drawing.Point(textBox.Left - label.Width, textBox.Top);

            name = node.Ref.ToString();            
            SetFields();
            
            owner.Controls.Add(label);
            owner.Controls.Add(textBox);
        }

        /// <summary>
        /// This resets the list to exactly one text entry whose value is null, so the control is
        /// not overwritten until a value is supplied.
        /// </summary>
        override protected void SetFields()
        {
            fields.Clear();
            fields.Add(new UIChangeInfo(name,
                null, UIChangeType.text));
        }


        public override void SetToUI()
        {
            for (int i = 0; i < fields.Count; i++)
            {
                if (fields[i].value == null)
                {
                    continue;
                }

                switch (fields[i].type)
                {
                    case UIChangeType.text:
                        textBox.Text = fields[i].value.ToString();
                        break;
                    case UIChangeType.textColor:
                        // A colour value must be a boxed int holding ARGB, because it is unboxed
                        // directly.
                        textBox.ForeColor = Color.FromArgb((int)fields[i].value);
                        break;
                    case UIChangeType.textFont:
                        // A value of 1 gives bold and any other int gives regular.
                        if ((int)fields[i].value == 1)
                        {
                            textBox.Font = new Font(textBox.Font, FontStyle.Bold);
                        }
                        else
                        {
                            textBox.Font = new Font(textBox.Font, FontStyle.Regular);
                        }
                        break;
                }
            }
         
        }

        public override void LoadFromUI()
        {

            for (int i = 0; i < fields.Count; i++)
            {
                if (fields[i].value == null)
                {
                    continue;
                }

                switch (fields[i].type)
                {
                    case UIChangeType.text:
                        fields[i].value = textBox.Text;
                        break;
                    case UIChangeType.textColor:
                        fields[i].value = textBox.ForeColor;
                        break;
                    case UIChangeType.textFont:
                        // Only a style exactly equal to Bold is stored as 1; combined styles such
                        // as bold italic are stored as 0.
                        if (textBox.Font.Style == FontStyle.Bold)
                        {
                            fields[i].value = 1;
                        }
                        else
                        {
                            fields[i].value = 0;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// This returns the class's own list instance, so changes made by the caller reach SetToUI
        /// and LoadFromUI directly.
        /// </summary>
        public override List<UIChangeInfo> GetFields()
        {
            return fields;
        }
    }
}
