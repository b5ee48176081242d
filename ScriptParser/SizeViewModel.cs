using System.Windows.Forms;
using System.Drawing;
namespace ScriptParser
{
    /// <summary>
    /// Size.
    /// </summary>
    internal class SizeViewModel : ObjectViewTextLink
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="node">Нод Checkbox.</param>
        /// <param name="owner">Поверхность рендеринга.</param>
        /// <param name="parent">Родительский элемент.</param>
        public SizeViewModel(SizeFuncNode node, Control owner, ObjectViewTextLink parent)
        {
            // Sets the client area, which excludes borders and title bar, to node.Width by
            // node.Height. This is applied once, when the view model is built.
            owner.ClientSize = new Size(node.Width, node.Height);
        }

        /// <summary>
        /// Перезаписывает данные SizeViewModel'а.
        /// </summary>
        public override void SetToUI()
        { 
        }

        /// <summary>
        /// Записывает данные в память.
        /// </summary>
        public override void LoadFromUI()
        { 
        }
    }
}
