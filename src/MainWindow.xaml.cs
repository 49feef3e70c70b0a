using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;

namespace BrileTix {
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window {
		// References are kept, so that arcs keep their end nodes.
		private static readonly DataContractSerializer serializer =
			new DataContractSerializer(typeof(MainViewModel), null, int.MaxValue, false, true, null);

		private MainViewModel vm => DataContext as MainViewModel;

		public MainWindow() {
			InitializeComponent();
			DataContext = new MainViewModel(true);
		}

		private void Window_Loaded(object sender, RoutedEventArgs e) {
			ScrollToZoomPosition();
		}

		private void ScrollToZoomPosition() {
			scroll.ScrollToHorizontalOffset(vm.ZoomPosition.X);
			scroll.ScrollToVerticalOffset(vm.ZoomPosition.Y);
		}

		/// <summary>
		/// Turns every creation mode and AutoComplete off; each one that was on removes what it
		/// left pending.
		/// </summary>
		private void StopCreating() {
			if (vm.CreatingNewPlace) {
				vm.CreatingNewPlace = false;
			}
			if (vm.CreatingNewTransition) {
				vm.CreatingNewTransition = false;
			}
			if (vm.CreatingNewConnector) {
				vm.CreatingNewConnector = false;
			}
			if (vm.AutoComplete) {
				vm.AutoComplete = false;
				vm.RemoveNewObjects();
			}
		}

		/// <summary>
		/// One mode at a time: the others are turned off before the new one is turned on, so that
		/// their RemoveNewObjects never removes the new mode's object.
		/// </summary>
		private void Mode_Click(object sender, RoutedEventArgs e) {
			bool on = (sender as ToggleButton).IsChecked == true;
			StopCreating();
			if (!on) {
				return;
			}
			if (sender == placeMode) {
				vm.CreatingNewPlace = true;
			}
			else if (sender == transitionMode) {
				vm.CreatingNewTransition = true;
			}
			else if (sender == connectorMode) {
				vm.CreatingNewConnector = true;
			}
			else {
				vm.AutoComplete = true;
			}
		}

		/// <summary>
		/// Keys that a text box takes for itself (Delete, Ctrl+A) do not reach the window.
		/// </summary>
		private void Window_KeyDown(object sender, KeyEventArgs e) {
			bool ctrl = Keyboard.Modifiers == ModifierKeys.Control;
			if (e.Key == Key.Escape) {
				StopCreating();
			}
			else if (e.Key == Key.F1) {
				Help_Click(sender, e);
			}
			else if (e.Key == Key.Delete && vm.DeleteCommand.CanExecute(null)) {
				vm.DeleteCommand.Execute(null);
			}
			else if (ctrl && e.Key == Key.A) {
				vm.SelectAll();
			}
			else if (ctrl && e.Key == Key.S) {
				Save_Click(sender, e);
			}
		}

		private void New_Click(object sender, RoutedEventArgs e) {
			DataContext = new MainViewModel(true);
			ScrollToZoomPosition();
		}

		private void Open_Click(object sender, RoutedEventArgs e) {
			OpenFileDialog dialog = new OpenFileDialog { Filter = "Petri net (*.xml)|*.xml" };
			if (dialog.ShowDialog(this) != true) {
				return;
			}
			MainViewModel opened;
			using (FileStream file = File.OpenRead(dialog.FileName)) {
				opened = (MainViewModel)serializer.ReadObject(file);
			}
			// The serializer runs no constructor.
			opened.ColourPalet = typeof(Colors).GetProperties();
			opened.PathToTheFile = dialog.FileName;
			opened.Saved = true;
			DataContext = opened;
			ScrollToZoomPosition();
		}

		private void Save_Click(object sender, RoutedEventArgs e) {
			if (string.IsNullOrEmpty(vm.PathToTheFile)) {
				SaveFileDialog dialog = new SaveFileDialog { Filter = "Petri net (*.xml)|*.xml" };
				if (dialog.ShowDialog(this) != true) {
					return;
				}
				vm.PathToTheFile = dialog.FileName;
			}
			// Saved first, or the title's "*" would be written into NameOfNet.
			vm.Saved = true;
			using (FileStream file = File.Create(vm.PathToTheFile)) {
				serializer.WriteObject(file, vm);
			}
		}

		private void SelectAll_Click(object sender, RoutedEventArgs e) {
			vm.SelectAll();
		}

		private void SelectNodes_Click(object sender, RoutedEventArgs e) {
			vm.SelectAllA();
		}

		private void Deselect_Click(object sender, RoutedEventArgs e) {
			vm.DiselectAll();
		}

		private void EditSelected_Click(object sender, RoutedEventArgs e) {
			vm.EditSelectedObjects();
		}

		private void Help_Click(object sender, RoutedEventArgs e) {
			new HelpWindow { Owner = this }.Show();
		}

		/// <summary>
		/// Analyses the net as it is now and shows the table whose ResultsWindow id is the menu
		/// item's Tag. Pending objects are removed first, so that they are not analysed.
		/// </summary>
		private void Analysis_Click(object sender, RoutedEventArgs e) {
			int id = Convert.ToInt32((sender as MenuItem).Tag);
			StopCreating();
			Results results = vm.GetResults();
			if (id == 4 && results.DeadMarkings.Count == 0) {
				MessageBox.Show(this, "The net has no dead marking.", "Dead markings");
				return;
			}
			if (id >= 7 && results.Markings.Any(x => x.Contains(Results.Omega))) {
				MessageBox.Show(this, "The net is unbounded (its markings hold ω): it has no finite Markov chain.", "Unbounded net");
				return;
			}
			List<List<uint[]>> markings = new List<List<uint[]>> { results.Markings };
			object[] tables = { results.PT, results.TP, results.W, markings, results.DeadMarkings, results.Boundedness,
				results.Dependencies, results.Q, results.L, results.U };
			object input = id < tables.Length ? tables[id] : new List<double[]> { results.StationaryProbabilities };
			new ResultsWindow(input, markings, id, vm.Places, vm.Transitions, null, null) { Owner = this }.Show();
		}

		/// <summary>
		/// After an edit of a node's size or location, the arcs are redrawn.
		/// </summary>
		private void Editor_SourceUpdated(object sender, DataTransferEventArgs e) {
			foreach (Connector c in vm.Connectors) {
				c.RefreshPoints();
			}
		}

		private void Area_MouseMove(object sender, MouseEventArgs e) {
		}

		private void Area_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
		}

		private void Area_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
		}
	}

	/// <summary>
	/// Gives minus half of a size, the offset that centres a shape on its location.
	/// </summary>
	public class NegativeHalfConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			return -System.Convert.ToDouble(value) / 2;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
}
