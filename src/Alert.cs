using System.Windows.Forms;

namespace LanleFen
{
    /// <summary>
    /// Shown by runUpdate as its last step when the OrderDB template databases could not be laid
    /// down. OK closes it.
    /// </summary>
    public partial class Alert : Form
    {
        public Alert()
        {
            InitializeComponent();
        }
    }
}
