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
		private bool dragging;
		private Point lastPosition;
		private MidPoint draggedVertex;
		private Connector draggedConnector;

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
			vm.SelectAllNodes();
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

		/// <summary>
		/// TxtL and every pending place and transition follow the cursor, in canvas units.
		/// </summary>
		private void FollowMouse(Point position) {
			vm.TxtL = position;
			foreach (Node n in PendingNodes()) {
				n.Location = position;
				if (vm.Snapping) {
					n.Resnap(vm.SnappingDelta);
				}
				foreach (Connector c in vm.Connectors.Where(x => x.Start == n || x.End == n)) {
					c.RefreshPoints();
				}
			}
		}

		private void Area_MouseMove(object sender, MouseEventArgs e) {
			Point position = e.GetPosition(area);
			FollowMouse(position);
			if (draggedVertex != null) {
				draggedVertex.Location = position;
				CentreHandles(draggedConnector, draggedConnector.MidPoints.IndexOf(draggedVertex));
				vm.Saved = false;
			}
			else if (dragging) {
				Vector delta = position - lastPosition;
				lastPosition = position;
				foreach (Node n in SelectedNodes()) {
					n.Location += delta;
				}
				foreach (Connector c in vm.Connectors) {
					foreach (MidPoint m in c.MidPoints.Where(x => x.ItemSelected && !x.IsNew)) {
						m.Location += delta;
					}
					c.RefreshPoints();
				}
				vm.Saved = false;
			}
		}

		private void Area_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			Point position = e.GetPosition(area);
			FollowMouse(position);
			object clicked = (e.OriginalSource as FrameworkElement)?.DataContext;
			Node node = clicked as Node;
			Connector pending = vm.Connectors.FirstOrDefault(x => x.IsNew);
			if (clicked is MidPoint midPoint) {
				PressMidPoint(midPoint);
			}
			else if (!(clicked is DiagramObject obj) || obj.IsNew) {
				ClickOnEmptyCanvas(pending);
			}
			else if (node != null && vm.AutoComplete && pending != null && pending.Start == null) {
				// AutoComplete's second branch adds the new node of the other kind.
				pending.Start = node;
				vm.SelectedObject = pending;
				vm.AutoComplete = true;
			}
			else if (node != null && vm.CreatingNewConnector && pending != null) {
				if (pending.Start == null) {
					pending.Start = node;
					vm.SelectedObject = pending;
				}
				else if (pending.Start.GetType() != node.GetType()) {
					pending.End = node;
					pending.IsNew = false;
					pending.RefreshPoints();
					vm.Saved = false;
					vm.CreateNewConnector();
				}
			}
			else {
				Select(obj);
				if (node != null && node.ItemSelected) {
					dragging = true;
					lastPosition = position;
					area.CaptureMouse();
				}
			}
			FollowMouse(position);
		}

		private void ClickOnEmptyCanvas(Connector pending) {
			if (vm.AutoComplete && pending != null && pending.End != null && pending.End.IsNew) {
				// The chain goes on from the node just placed.
				Node placed = pending.End;
				pending.IsNew = false;
				placed.IsNew = false;
				pending.RefreshPoints();
				vm.Saved = false;
				if (placed is Place) {
					vm.CreatingNewPlace = false;
				}
				else {
					vm.CreatingNewTransition = false;
				}
				vm.DiselectAll();
				placed.ItemSelected = true;
				vm.CountSelected = 1;
				vm.SelectedObject = placed;
				vm.AutoComplete = true;
			}
			else if (vm.CreatingNewPlace || vm.CreatingNewTransition) {
				foreach (Node n in PendingNodes().ToList()) {
					n.IsNew = false;
				}
				vm.Saved = false;
				if (vm.CreatingNewPlace) {
					vm.CreateNewPlace();
				}
				else {
					vm.CreateNewTransition();
				}
			}
			else {
				vm.DiselectAll();
			}
		}

		/// <summary>
		/// Without Ctrl, a click on an object not yet selected selects it alone; on one already
		/// selected the selection stays, so that a group can be dragged. With Ctrl, the object is
		/// added to or taken from the selection.
		/// </summary>
		private void Select(DiagramObject obj) {
			if ((Keyboard.Modifiers & ModifierKeys.Control) != 0) {
				obj.ItemSelected = !obj.ItemSelected;
				List<DiagramObject> selected = vm.Places.Where(x => x.ItemSelected).Cast<DiagramObject>()
					.Concat(vm.Transitions.Where(x => x.ItemSelected)).Concat(vm.Connectors.Where(x => x.ItemSelected)).ToList();
				vm.CountSelected = (ushort)selected.Count;
				if (selected.Count > 1) {
					vm.EditSelectedObjects();
				}
				else if (selected.Count == 1) {
					vm.SelectedObject = selected[0];
				}
			}
			else if (!obj.ItemSelected) {
				vm.DiselectAll();
				obj.ItemSelected = true;
				vm.CountSelected = 1;
				vm.SelectedObject = obj;
			}
		}

		private IEnumerable<Node> PendingNodes() {
			return vm.Places.Where(x => x.IsNew).Cast<Node>().Concat(vm.Transitions.Where(x => x.IsNew));
		}

		private IEnumerable<Node> SelectedNodes() {
			return vm.Places.Where(x => x.ItemSelected && !x.IsNew).Cast<Node>()
				.Concat(vm.Transitions.Where(x => x.ItemSelected && !x.IsNew));
		}

		/// <summary>
		/// Handles (IsNew) and vertices alternate, handles at the even indexes. Pressing a handle
		/// makes it a vertex, with a new handle on each side; pressing a vertex starts dragging it.
		/// </summary>
		private void PressMidPoint(MidPoint midPoint) {
			Connector c = vm.Connectors.First(x => x.MidPoints.Contains(midPoint));
			int i = c.MidPoints.IndexOf(midPoint);
			if (midPoint.IsNew) {
				midPoint.IsNew = false;
				c.MidPoints.Insert(i + 1, new MidPoint { IsNew = true });
				c.MidPoints.Insert(i, new MidPoint { IsNew = true });
				i++;
				vm.Saved = false;
			}
			CentreHandles(c, i);
			draggedVertex = midPoint;
			draggedConnector = c;
			area.CaptureMouse();
		}

		/// <summary>
		/// Puts the handles beside vertex i at the middles of their legs; RefreshPoints places the
		/// first and the last handle itself.
		/// </summary>
		private static void CentreHandles(Connector c, int i) {
			foreach (int h in new[] { i - 1, i + 1 }) {
				if (h > 0 && h < c.MidPoints.Count - 1) {
					Point a = c.MidPoints[h - 1].Location;
					Point b = c.MidPoints[h + 1].Location;
					c.MidPoints[h].Location = new Point((a.X + b.X) / 2, (a.Y + b.Y) / 2);
				}
			}
			c.RefreshPoints();
		}

		private void Area_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
			if (dragging && vm.Snapping) {
				foreach (Node n in SelectedNodes()) {
					n.Resnap(vm.SnappingDelta);
				}
				foreach (Connector c in vm.Connectors) {
					c.RefreshPoints();
				}
			}
			dragging = false;
			draggedVertex = null;
			area.ReleaseMouseCapture();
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
