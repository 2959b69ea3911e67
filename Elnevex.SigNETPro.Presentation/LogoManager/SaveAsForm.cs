using System.Drawing;
using System.Windows.Forms;

namespace Elnevex.SigNETPro.Presentation.LogoManager
{
    /// <summary>
    /// Asks for the name of a logo file in the logo folder.
    /// </summary>
    public class SaveAsForm : Form
    {
        private TextBox _name;

        public string LogoPath { get; set; }

        public SaveAsForm()
        {
            Label label = new Label();
            label.Text = "File name:";
            label.Location = new Point(12, 15);
            label.AutoSize = true;
            _name = new TextBox();
            _name.Location = new Point(80, 12);
            _name.Width = 200;
            Button ok = new Button();
            ok.Text = "OK";
            ok.Location = new Point(124, 45);
            ok.DialogResult = DialogResult.OK;
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.Location = new Point(205, 45);
            cancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { label, _name, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(292, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Text = "Save As";
            TopMost = true;
        }

        /// <summary>
        /// The chosen file in LogoPath with the .raw extension, or "" when no name was given.
        /// </summary>
        public string FileName()
        {
            return _name.Text.Length == 0 ? "" : LogoPath + "\\" + System.IO.Path.ChangeExtension(_name.Text, ".raw");
        }
    }
}
