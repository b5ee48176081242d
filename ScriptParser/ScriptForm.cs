using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace ScriptParser
{
    /// <summary>
    /// Диалог расчёта: его заполняет элемент form скрипта; onshow при показе, onapply по OK/Apply.
    /// </summary>
    internal class ScriptForm : Form
    {
        /// <summary>
        /// Модель формы.
        /// </summary>
        private FormViewModel model;

        /// <summary>
        /// Функции скрипта.
        /// </summary>
        private List<ScriptFuncModel> scripts = new List<ScriptFuncModel>();

        /// <summary>
        /// Данные микросхемы, над которыми работает расчёт.
        /// </summary>
        public byte[] Data { get; private set; }

        /// <summary>
        /// Расчёт применён: Data - изменённые данные.
        /// </summary>
        public event EventHandler Applied;

        /// <summary>
        /// Ошибка скрипта при применении.
        /// </summary>
        public event EventHandler<ThreadExceptionEventArgs> ScriptError;

        /// <summary>
        /// Конструктор: строит элементы, выполняет onshow и показывает значения.
        /// </summary>
        /// <param name="name">Имя расчёта.</param>
        /// <param name="form">Нод формы.</param>
        /// <param name="data">Данные микросхемы.</param>
        /// <param name="images">Изображения по имени.</param>
        public ScriptForm(string name, FormFuncNode form, byte[] data, Dictionary<string, byte[]> images)
        {
            Text = name;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Data = data;
            model = ViewModelBuilder.Build(form, this, images, scripts);

            // кнопки под элементами формы
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            ClientSize = new Size(ClientSize.Width, ClientSize.Height + buttons.Height);
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Height = 25 };
            Button apply = new Button { Text = "Apply", Height = 25 };
            Button ok = new Button { Text = "OK", Height = 25 };
            apply.Click += (s, e) => Apply();
            ok.Click += (s, e) => { if (Apply()) Close(); };
            cancel.Click += (s, e) => Close();
            buttons.Controls.AddRange(new Control[] { cancel, apply, ok });
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            Run(TypeScript.onShow);
            model.SetToUI();
        }

        /// <summary>
        /// Выполняет функции скрипта заданного типа над данными.
        /// </summary>
        private void Run(TypeScript type)
        {
            foreach (ScriptFuncModel s in scripts)
            {
                if (s.Type == type)
                {
                    Data = s.Execute(model.GetFields(), Data);
                }
            }
        }

        /// <summary>
        /// Читает контролы, выполняет onapply и отдаёт данные.
        /// </summary>
        /// <returns>false - ошибка скрипта.</returns>
        private bool Apply()
        {
            try
            {
                model.LoadFromUI();
                Run(TypeScript.onApply);
            }
            catch (Exception ex)
            {
                if (ScriptError != null) ScriptError(this, new ThreadExceptionEventArgs(ex));
                return false;
            }
            if (Applied != null) Applied(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Высвобождает функции скрипта.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (ScriptFuncModel s in scripts)
                {
                    s.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
