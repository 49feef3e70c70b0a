using System.Windows;
using System.Windows.Controls;

namespace BrileTix {
	/// <summary>
	/// Interaction logic for HelpWindow.xaml
	/// </summary>
	public partial class HelpWindow : Window {
		/// <summary>
		/// This window only loads its XAML layout.
		/// </summary>
		public HelpWindow() {
			InitializeComponent();
		}
	}
}
