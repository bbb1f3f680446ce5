using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Fdt.Dtm.Ui;

namespace FdtClrExtension.Example
{
    /// <summary>
    /// A small Windows Forms DTM user interface, loaded by the interaction manager in the
    /// side-by-side surrogate by its class name.
    /// </summary>
    public class DeviceUi : UserControl, IDtmUiFunctionNonModal
    {
        public DeviceUi()
        {
            Size = new Size(320, 120);
            BackColor = Color.White;
            Controls.Add(new Label { Text = "Pressure transmitter PT-100", Location = new Point(10, 10), AutoSize = true });
            Controls.Add(new Label { Text = "Measuring range: 0 .. 10 bar", Location = new Point(10, 40), AutoSize = true });
            Controls.Add(new Label { Text = "UI culture: " + Thread.CurrentThread.CurrentUICulture.DisplayName, Location = new Point(10, 70), AutoSize = true });
        }
    }
}
