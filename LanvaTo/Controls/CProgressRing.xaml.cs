using System.Windows.Controls;

namespace LanvaTo.Controls
{
    /// <summary>
    /// The busy indicator: a turning ring over a dimmed layer that keeps taps off the screen below.
    /// </summary>
    public partial class CProgressRing : UserControl
    {
        public CProgressRing()
        {
            InitializeComponent();
        }
    }
}
