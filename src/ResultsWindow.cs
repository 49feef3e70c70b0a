/*
 * Shows one analysis result for a net of places and transitions as a grid whose title, columns and
 * rows depend on the id passed to the constructor. The constructor casts arrayInput to the type
 * that id expects, adds a column bound to Data[i] for each result column, and adds one
 * DataForDataGrid per row to items. For ids 10 to 13 each entry of arrayInput is one cycle, shown
 * as one column. Selecting a row in the marking tables writes its tokens back to the places, and
 * in the place probability table it selects that place alone.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

namespace BrileTix {
	/// <summary>
	/// Interaction logic for ResultsWindow.xaml
	/// </summary>
	public partial class ResultsWindow : Window {
		/// <summary>
		/// Row objects shown by dtg; adding to this collection puts rows on screen, and later
		/// cycles append cells to rows already here.
		/// </summary>
		private ObservableCollection<DataForDataGrid> items = new ObservableCollection<DataForDataGrid>();
		/// <summary>
		/// The caller's place collection, kept so that selecting a row can change ActTokens or
		/// ItemSelected on the live places.
		/// </summary>
		private ObservableCollection<Place> netPlaces = new ObservableCollection<Place>();
		/// <summary>
		/// The constructor's id, read again in dtg_SelectionChanged to decide what a selected row
		/// means.
		/// </summary>
		private int identificator;

		public ResultsWindow(object arrayInput, object m, int id, ObservableCollection<Place> places,
			ObservableCollection<Transition> tran, List<string> headerR, string typeOfCycle) {

			InitializeComponent();
			netPlaces = places;
			identificator = id;
			dtg.ItemsSource = items;

			// Ids 0 and 1 share one layout: a ushort matrix with a row per place and a column per
			// transition, so rows must not exceed places.Count and columns must not exceed
			// tran.Count.
			if (id < 2) {
				if (id == 0) {
					this.Title = "P->T";
				}
				else if (id == 1) {
					this.Title = "T->P";
				}
				ushort[,] array = arrayInput as ushort[,];
				int rows = array.GetLength(0);
				int columns = array.GetLength(1);

				for (int i = 0; i < columns; i++) {
					DataGridTextColumn textCol = new DataGridTextColumn();
					textCol.Header = tran[i].Name;
					// The path indexes into DataForDataGrid.Data, so cell i of each row lands
					// under column i.
					textCol.Binding = new Binding(string.Format("Data[{0}]", i));
					dtg.Columns.Add(textCol);
				}
				for (int j = 0; j < rows; j++) {
					DataForDataGrid d = new DataForDataGrid();
					d.RowHeader = places[j].Name;
					for (int i = 0; i < columns; i++) {
						d.Data.Add(array[j, i].ToString());
					}
					items.Add(d);
				}
			}
			else if (id == 2) {
				this.Title = "W";
				// Same layout as ids 0 and 1, but the matrix holds signed ints.
				int[,] array = arrayInput as int[,];
				int rows = array.GetLength(0);
				int columns = array.GetLength(1);

				for (int i = 0; i < columns; i++) {
					DataGridTextColumn textCol = new DataGridTextColumn();
					textCol.Header = tran[i].Name;
					textCol.Binding = new Binding(string.Format("Data[{0}]", i));
					dtg.Columns.Add(textCol);
				}
				for (int j = 0; j < rows; j++) {
					DataForDataGrid d = new DataForDataGrid();
					d.RowHeader = places[j].Name;
					for (int i = 0; i < columns; i++) {
						d.Data.Add(array[j, i].ToString());
					}
					items.Add(d);
				}
			}
			else if (id == 3) {
				// Only the last list in R is shown, and markings[0] sets the column count, so that
				// list must hold at least one marking, each at least as long as the first, with
				// one value per place.
				List<List<uint[]>> R = arrayInput as List<List<uint[]>>;
				List<uint[]> markings = R[R.Count - 1];

				int rows = markings.Count;
				int columns = markings[0].Length;

				this.Title = "Markings: " + rows.ToString();

				for (int i = 0; i < columns; i++) {
					DataGridTextColumn textCol = new DataGridTextColumn();
					textCol.Header = places[i].Name;
					textCol.Binding = new Binding(string.Format("Data[{0}]", i));
					dtg.Columns.Add(textCol);
				}
				for (int j = 0; j < rows; j++) {
					DataForDataGrid d = new DataForDataGrid();
					d.RowHeader = "M" + j.ToString();
					for (int i = 0; i < columns; i++) {
						// UInt32.MaxValue stands for an unbounded count and is shown as ω;
						// dtg_SelectionChanged turns ω back into that value.
						if (markings[j][i] == UInt32.MaxValue) {
							d.Data.Add("ω");
						}
						else {
							d.Data.Add(markings[j][i].ToString());
						}
					}
					items.Add(d);
				}
			}
			else if (id == 4) {
				List<uint[]> markings = arrayInput as List<uint[]>;
				int rows = markings.Count;
				this.Title = "Dead Markings: " + rows.ToString();
				// Each array carries one extra trailing value, the marking's number, used for the
				// row header instead of a place column; for example {1, 0, 7} shows as row M7 with
				// cells 1 and 0.
				int columns = markings[0].Length - 1;
				for (int i = 0; i < columns; i++) {
					DataGridTextColumn textCol = new DataGridTextColumn();
					textCol.Header = places[i].Name;
					textCol.Binding = new Binding(string.Format("Data[{0}]", i));
					dtg.Columns.Add(textCol);
				}
				for (int j = 0; j < rows; j++) {
					DataForDataGrid d = new DataForDataGrid();
					d.RowHeader = "M" + markings[j][columns].ToString();
					for (int i = 0; i < columns; i++) {
						if (markings[j][i] == UInt32.MaxValue) {
							d.Data.Add("ω");
						}
						else {
							d.Data.Add(markings[j][i].ToString());
						}
					}
					items.Add(d);
				}
			}
			else if (id == 5) {
				this.Title = "Boundedness";
				// Each row is one place; every value in the second dimension goes into Data, but
				// only Data[0] (Min) and Data[1] (Max) have grid columns.
				UInt32[,] array = arrayInput as UInt32[,];
				int rows = array.GetLength(0);
				int columns = array.GetLength(1);
				DataGridTextColumn textCol = new DataGridTextColumn();
				textCol.Header = "Min";
				textCol.Binding = new Binding(string.Format("Data[{0}]", 0));
				dtg.Columns.Add(textCol);
				textCol = new DataGridTextColumn();
				textCol.Header = "Max";
				textCol.Binding = new Binding(string.Format("Data[{0}]", 1));
				dtg.Columns.Add(textCol);
				for (int i = 0; i < rows; i++) {
					DataForDataGrid d = new DataForDataGrid();
					d.RowHeader = places[i].Name;
					for (int j = 0; j < columns; j++) {
						if (array[i, j] == UInt32.MaxValue) {
							d.Data.Add("ω");
						}
						else {
							d.Data.Add(array[i, j].ToString());
						}
					}
					items.Add(d);
				}
			}
			else if (id == 6) {
				this.Title = "Dependencies";
				// Each dictionary entry becomes one row numbered from 1, whose single cell is the
				// pair's ToString text, such as "[k, 0.5]".
				Dictionary<string, double> dict = arrayInput as Dictionary<string, double>;
				DataGridTextColumn textCol = new DataGridTextColumn();
				textCol.Header = "Dependencies";
				textCol.Binding = new Binding(string.Format("Data[{0}]", 0));
				dtg.Columns.Add(textCol);
				int i = 1;
				foreach (KeyValuePair<string, double> d in dict) {
					DataForDataGrid da = new DataForDataGrid();
					da.RowHeader = i.ToString();
					da.Data.Add(d.ToString());
					items.Add(da);
					i++;
				}
			}
			else if (6 < id && id <= 9) {
				if (id == 7) {
					Title = "Q";
				}
				else if (id == 8) {
					Title = "Q-L";
				}
				else {
					Title = "Q-U";
				}
				// Rows and columns are both labelled M followed by their index, and values are
				// rounded to two decimals.
				double[,] array = arrayInput as double[,];
				int rows = array.GetLength(0);
				int columns = array.GetLength(1);
				for (int i = 0; i < columns; i++) {
					DataGridTextColumn textCol = new DataGridTextColumn();
					textCol.Header = "M" + i.ToString();
					textCol.Binding = new Binding(string.Format("Data[{0}]", i));
					dtg.Columns.Add(textCol);
				}
				for (int j = 0; j < rows; j++) {
					DataForDataGrid d = new DataForDataGrid();
					d.RowHeader = "M" + j.ToString();
					for (int i = 0; i < columns; i++) {
						d.Data.Add(Math.Round(array[j, i], 2).ToString());
					}
					items.Add(d);
				}
			}
			else if (id == 10) {
				// A null headerR means one unnamed result; otherwise headerR[cycle] names each
				// cycle's column and typeOfCycle goes into the title. The same rule holds for ids
				// 11 to 13.
				if (headerR == null) {
					Title = "Stationary probabilities of Markings";
				}
				else {
					Title = "Stationary probabilities of Markings (" + typeOfCycle + ")";
				}
				// arrayR[cycle][j] is the probability of marking j in that cycle, and R[cycle][j]
				// is that marking's token vector, indexed by place.
				List<double[]> arrayR = arrayInput as List<double[]>;
				List<List<uint[]>> R = m as List<List<uint[]>>;

				int numR = arrayR.Count;
				int placeSelectedCount = 0;
				foreach (Place p in places) {
					if (p.ItemSelected) {
						placeSelectedCount++;
					}
				}
				for (int cycle = 0; cycle < numR; cycle++) {
					int numM = arrayR[cycle].Length;
					DataGridTextColumn textCol = new DataGridTextColumn();
					if (headerR == null) {
						textCol.Header = "Stacionary probabilites";
					}
					else {
						textCol.Header = headerR[cycle];
					}
					textCol.Binding = new Binding(string.Format("Data[{0}]", cycle));
					dtg.Columns.Add(textCol);
					// With only one cycle a percentage column follows at Data[1]; binding index 1
					// matches because cycle is then always 0.
					if (numR == 1) {
						textCol = new DataGridTextColumn();
						textCol.Header = "%";
						textCol.Binding = new Binding(string.Format("Data[{0}]", 1));
						dtg.Columns.Add(textCol);
					}
					// With no place selected or every place selected, each marking gets its own
					// row.
					if (placeSelectedCount == 0 || placeSelectedCount == places.Count) {
						for (int j = 0; j < numM; j++) {
							// A marking first seen in a later cycle gets blanks for the earlier
							// cycles, so its value still lands at Data[cycle].
							if (items.Count <= j) {
								DataForDataGrid da = new DataForDataGrid();
								da.RowHeader = "M" + j.ToString();
								for (int i = 0; i < cycle; i++) {
									da.Data.Add("");
								}
								items.Add(da);
							}
							items[j].Data.Add(Math.Round(arrayR[cycle][j], 8).ToString());
							if (numR == 1) {
								// A probability of 0.1234 shows as 0.1234 and 12.34%.
								items[j].Data.Add(Math.Round((arrayR[cycle][j] * 100), 2).ToString() + "%");
							}
						}
					}
					else {
						// Markings are grouped by the token counts of the selected places only,
						// joined with #; for example, selected places holding 2 and 0 tokens give
						// key 2#0#, and the probabilities of all markings with that key are
						// summed.
						Dictionary<string, double> array = new Dictionary<string, double>();
						for (int i = 0; i < numM; i++) {
							string key = "";
							for (int j = 0; j < places.Count; j++) {
								if (places[j].ItemSelected) {
									key += R[cycle][i][j].ToString() + "#";
								}
							}
							if (array.ContainsKey(key)) {
								array[key] += arrayR[cycle][i];
							}
							else {
								array[key] = arrayR[cycle][i];
							}
						}
						// Rows are matched by key, and a row gets a blank for each earlier cycle
						// that lacked its key, so Data[cycle] stays under its column.
						for (int i = 0; i < array.Count; i++) {
							DataForDataGrid row = items.FirstOrDefault(x => x.RowHeader == array.ElementAt(i).Key);
							if (row == null) {
								DataForDataGrid da = new DataForDataGrid();
								da.RowHeader = array.ElementAt(i).Key;
								items.Add(da);
								row = da;
							}
							while (row.Data.Count < cycle) {
								row.Data.Add("");
							}
							row.Data.Add(Math.Round(array.ElementAt(i).Value, 8).ToString());
							if (numR == 1) {
								row.Data.Add(Math.Round((array.ElementAt(i).Value * 100), 2).ToString() + "%");
							}
						}
					}
				}
			}
			else if (id == 11) {
				if (headerR == null) {
					Title = "Stationary probabilities of Places";
				}
				else {
					Title = "Stationary probabilities of Places (" + typeOfCycle + ")";
				}
				List<double[]> arrayR = arrayInput as List<double[]>;
				List<List<uint[]>> R = m as List<List<uint[]>>;
				int numR = arrayR.Count;
				for (int cycle = 0; cycle < numR; cycle++) {
					DataGridTextColumn textCol = new DataGridTextColumn();
					if (headerR == null) {
						textCol.Header = "Stacionary probabilites";
					}
					else {
						textCol.Header = headerR[cycle];
					}
					textCol.Binding = new Binding(string.Format("Data[{0}]", cycle));
					dtg.Columns.Add(textCol);
					if (numR == 1) {
						textCol = new DataGridTextColumn();
						textCol.Header = "%";
						textCol.Binding = new Binding(string.Format("Data[{0}]", 1));
						dtg.Columns.Add(textCol);
					}
					int numM = arrayR[cycle].Length;
					double[] ni = new double[places.Count];
					double sum = 0.0;
					int placeSelectedCount = 0;
					foreach (Place p in places) {
						if (p.ItemSelected) {
							placeSelectedCount++;
						}
					}
					// ni[i] is the expected token count of place i, the sum of each marking's
					// probability times its tokens there; markings with probabilities 0.5 and 0.5
					// holding 1 and 3 tokens give ni 2.
					for (int i = 0; i < places.Count; i++) {
						// With nothing selected every place is included; otherwise only selected
						// places count, both here and in sum.
						if (placeSelectedCount == 0 || places[i].ItemSelected) {
							for (int j = 0; j < numM; j++) {
								ni[i] += arrayR[cycle][j] * R[cycle][j][i];
							}
							sum += ni[i];
						}
					}
					int k = 0;
					// k counts only included places, so row k matches the k-th included place in
					// every cycle.
					for (int i = 0; i < places.Count; i++) {
						if (placeSelectedCount == 0 || places[i].ItemSelected) {
							if (items.Count <= k) {
								DataForDataGrid da = new DataForDataGrid();
								da.RowHeader = places[i].Name;
								for (int j = 0; j < cycle; j++) {
									da.Data.Add("");
								}
								items.Add(da);
							}
							// Each share is ni divided by the total over included places, so the
							// shares sum to 1 before rounding; ni values 2 and 6 give 0.25 and
							// 0.75.
							items[k].Data.Add(Math.Round((ni[i] / sum), 8).ToString());
							if (numR == 1) {
								items[k].Data.Add(Math.Round((ni[i] / sum * 100), 2).ToString() + "%");
							}
							k++;
						}
					}
				}
			}
			else if (id == 12) {
				if (headerR == null) {
					Title = "Uncertainty";
				}
				else {
					Title = "Uncertainty (" + typeOfCycle + ")";
				}
				List<double[]> arrayR = arrayInput as List<double[]>;
				List<List<uint[]>> R = m as List<List<uint[]>>;
				int numR = arrayR.Count;
				for (int cycle = 0; cycle < numR; cycle++) {
					DataGridTextColumn textCol = new DataGridTextColumn();
					if (headerR == null) {
						textCol.Header = "Uncertainty";
					}
					else {
						textCol.Header = headerR[cycle];
					}
					textCol.Binding = new Binding(string.Format("Data[{0}]", cycle));
					dtg.Columns.Add(textCol);
					int numM = arrayR[cycle].Length;
					int placeSelectedCount = 0;
					foreach (Place p in places) {
						if (p.ItemSelected) {
							placeSelectedCount++;
						}
					}
					// u collects p·log2 p, so the entropy is -u. A probability of 0 adds nothing,
					// as 0·log2 0 is taken as 0.
					double u = 0.0;
					// With no or all places selected the entropy uses marking probabilities
					// directly; otherwise markings are first merged by the selected places' token
					// counts, as for id 10.
					if (placeSelectedCount == 0 || placeSelectedCount == places.Count) {
						foreach (double p in arrayR[cycle]) {
							if (p > 0) {
								u += p * Math.Log(p, 2);
							}
						}
					}
					else {
						Dictionary<string, double> array = new Dictionary<string, double>();
						for (int i = 0; i < numM; i++) {
							string key = "";
							for (int j = 0; j < places.Count; j++) {
								if (places[j].ItemSelected) {
									key += R[cycle][i][j].ToString() + "#";
								}
							}
							if (array.ContainsKey(key)) {
								array[key] += arrayR[cycle][i];
							}
							else {
								array[key] = arrayR[cycle][i];
							}
						}
						foreach (KeyValuePair<string, double> pi in array) {
							if (pi.Value > 0) {
								u += pi.Value * Math.Log(pi.Value, 2);
							}
						}
					}
					// The three rows are created once, on the first cycle; each cycle then appends
					// one cell to each, keeping Data[cycle] aligned with its column.
					if (cycle == 0) {
						items.Add(new DataForDataGrid { RowHeader = "Entropy" });
						items.Add(new DataForDataGrid { RowHeader = "Maximum Entropy" });
						items.Add(new DataForDataGrid { RowHeader = "Uncertainty" });
					}
					items[0].Data.Add(Math.Round((-u), 5).ToString());
					// Maximum entropy is log2 of the marking count numM, and uncertainty is
					// entropy divided by it; four markings of 0.25 each give 2, 2 and 1.
					items[1].Data.Add(Math.Round(Math.Log(numM, 2), 5).ToString());
					items[2].Data.Add(Math.Round(-u / Math.Log(numM, 2), 5).ToString());
				}
			}
			else if (id == 13) {
				if (headerR == null) {
					Title = "Fairness";
				}
				else {
					Title = "Fairness (" + typeOfCycle + ")";
				}
				List<double[]> arrayR = arrayInput as List<double[]>;
				List<List<uint[]>> R = m as List<List<uint[]>>;
				int numR = arrayR.Count;
				for (int cycle = 0; cycle < numR; cycle++) {
					DataGridTextColumn textCol = new DataGridTextColumn();
					if (headerR == null) {
						textCol.Header = "Fairness";
					}
					else {
						textCol.Header = headerR[cycle];
					}
					textCol.Binding = new Binding(string.Format("Data[{0}]", cycle));
					dtg.Columns.Add(textCol);
					int numM = arrayR[cycle].Length;
					double[] ni = new double[places.Count];
					double sum = 0.0;
					int placeSelectedCount = 0;
					foreach (Place p in places) {
						if (p.ItemSelected) {
							placeSelectedCount++;
						}
					}
					// ni is built as for id 11: expected tokens per included place.
					for (int i = 0; i < places.Count; i++) {
						if (placeSelectedCount == 0 || places[i].ItemSelected) {
							for (int j = 0; j < numM; j++) {
								ni[i] += arrayR[cycle][j] * R[cycle][j][i];
							}
							sum += ni[i];
						}
					}
					double f = 0.0;
					// After dividing by sum, f collects share times log2 share for each included
					// place, skipping zero shares.
					for (int i = 0; i < places.Count; i++) {
						if (placeSelectedCount == 0 || places[i].ItemSelected) {
							ni[i] /= sum;
							if (ni[i] > 0) {
								f += Math.Log(ni[i], 2) * ni[i];
							}
						}
					}
					// Maximum entropy counts the included places, which means all of them when
					// none is selected.
					if (placeSelectedCount == 0) {
						placeSelectedCount = places.Count;
					}
					if (cycle == 0) {
						items.Add(new DataForDataGrid { RowHeader = "Entropy" });
						items.Add(new DataForDataGrid { RowHeader = "Maximum Entropy" });
						items.Add(new DataForDataGrid { RowHeader = "Fainess" });
					}
					items[0].Data.Add(Math.Round((-f), 5).ToString());
					items[1].Data.Add(Math.Round(Math.Log(placeSelectedCount, 2), 5).ToString());
					// Fairness is entropy over its maximum; two places with shares of 0.5 each
					// give entropy 1, maximum 1 and fairness 1.
					items[2].Data.Add(Math.Round(-f / Math.Log(placeSelectedCount, 2), 5).ToString());
				}
			}
		}

		/// <summary>
		/// Space closes the window.
		/// </summary>
		private void Window_KeyDown(object sender, KeyEventArgs e) {
			if (e.Key == Key.Space) {
				this.Close();
			}
		}

		private void dtg_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			DataGrid dataG = sender as DataGrid;
			DataForDataGrid item = dataG.SelectedItem as DataForDataGrid;
			if (item == null) {
				return;
			}
			// Cell i is written to netPlaces[i], which matches because the marking tables add one
			// column per place in place order; for id 4 the trailing marking number is not in
			// Data.
			if (identificator == 3 || identificator == 4) {
				for (int i = 0; i < item.Data.Count; i++) {
					if (item.Data[i] == "ω") {
						netPlaces[i].ActTokens = UInt32.MaxValue;
					}
					else {
						netPlaces[i].ActTokens = Convert.ToUInt32(item.Data[i]);
					}
				}
			}
			else if (identificator == 11) {
				// Matching by name marks only the clicked row's place as selected and clears all
				// others.
				foreach (Place p in netPlaces) {
					if (p.Name == item.RowHeader) {
						p.ItemSelected = true;
					}
					else {
						p.ItemSelected = false;
					}
				}
			}
		}
	}
}
