/*
 * One grid row: a header plus cell texts, bound by index as Data[i].
 */
using System.Collections.Generic;

namespace BrileTix {
	public class DataForDataGrid {
		public string RowHeader { get; set; }
		public List<string> Data { get; set; }
		public DataForDataGrid() {
			Data = new List<string>();
		}
	}

}
