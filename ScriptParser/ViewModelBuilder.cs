using System.Collections.Generic;
using System.Windows.Forms;

namespace ScriptParser
{
    /// <summary>
    /// Строит модели представления (контролы) по дереву нодов скрипта.
    /// </summary>
    internal static class ViewModelBuilder
    {
        /// <summary>
        /// Изображения для элементов picture.
        /// </summary>
        private static Dictionary<string, byte[]> images;

        /// <summary>
        /// Функции скрипта (onshow, onapply и прочие неизвестные функции).
        /// </summary>
        private static List<ScriptFuncModel> scripts;

        /// <summary>
        /// Строит форму и все её элементы.
        /// </summary>
        /// <param name="form">Нод формы.</param>
        /// <param name="owner">Поверхность рендеринга (окно диалога).</param>
        /// <param name="images">Изображения по имени.</param>
        /// <param name="scripts">Список, в который добавляются функции скрипта.</param>
        /// <returns>Модель формы.</returns>
        internal static FormViewModel Build(FormFuncNode form, Control owner, Dictionary<string, byte[]> images, List<ScriptFuncModel> scripts)
        {
            ViewModelBuilder.images = images;
            ViewModelBuilder.scripts = scripts;
            FormViewModel model = new FormViewModel(form, owner, null);
            foreach (Node n in form.Nodes)
            {
                Build(n, model);
            }
            return model;
        }

        /// <summary>
        /// Строит элемент на контроле родителя и добавляет его в дочерние элементы родителя.
        /// </summary>
        /// <param name="n">Нод элемента.</param>
        /// <param name="parent">Родительский элемент.</param>
        internal static void Build(Node n, ObjectViewTextLink parent)
        {
            Control owner = parent.GetControl();
            switch (n.Type)
            {
                case NodeType.size: parent.Childs.Add(new SizeViewModel((SizeFuncNode)n, owner, parent)); break;
                case NodeType.group: parent.Childs.Add(new GroupViewModel((GroupFuncNode)n, owner, parent)); break;
                case NodeType.checkBox: parent.Childs.Add(new CheckBoxViewModel((CheckBoxFuncNode)n, owner, parent)); break;
                case NodeType.comboBox: parent.Childs.Add(new ComboBoxViewModel((ComboBoxFuncNode)n, owner, parent)); break;
                case NodeType.hexDigit: parent.Childs.Add(new HexBoxViewModel((HexDigitFuncNode)n, owner, parent)); break;
                case NodeType.digit: parent.Childs.Add(new TextBoxVewModel((DigitFuncNode)n, owner, parent)); break;
                case NodeType.picture: parent.Childs.Add(new PictureViewModel((PictureFuncNode)n, owner, images, parent)); break;
                case NodeType.unknown: scripts.Add(new ScriptFuncModel((UnknownFuncNode)n, ((UnknownFuncNode)n).Text)); break;
            }
        }
    }
}
