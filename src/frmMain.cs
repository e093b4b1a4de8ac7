/*
 * Main window; its constructor applies the designer's name, size and title.
 */
using System.Windows.Forms;

namespace NetUtil
{
    public partial class frmMain : Form
    {
        public frmMain()
        {
            InitializeComponent();
        }
    }
}
