using System.Windows.Controls;

namespace BrileTix
{
    /// <summary>
    /// Interaction logic for ParametersEditor.xaml
    /// </summary>
    public partial class ParametersEditor : UserControl
    {
        /// <summary>
        /// Only loads the XAML; the editor holds no logic of its own.
        /// </summary>
        public ParametersEditor()
        {
            InitializeComponent();
        }
    }
}
