/*
 * Holds five categories of seven integer pairs, filled from comma-separated text: the constructor
 * allocates every row, then load parses the values into them.
 */
using UnityEngine;

using mySystem.ui;

namespace appli.script
{
	public class FishSizeList{
		public int [][] category_A;
		public int [][] category_B;
		public int [][] category_C;
		public int [][] category_D;
		public int [][] category_E;
		
		public FishSizeList() {
			// Every category gets seven rows of two ints, so load expects 70 values.
			var size = 7;
			
			category_A = new int [size][];
			category_B = new int [size][];
			category_C = new int [size][];
			category_D = new int [size][];
			category_E = new int [size][];
			
			for (var i = 0; i < category_A.Length; i ++) {
				category_A [i] = new int [2];
				category_B [i] = new int [2];
				category_C [i] = new int [2];
				category_D [i] = new int [2];
				category_E [i] = new int [2];
			}
		}
		
		
		
		public static FishSizeList load (string text) {
			var fsl = new FishSizeList ();
			
			var splits = MyCanvas.split (text, ",");
			
			var j = 0;
			
			// Values are read row by row: row 0 takes A's pair, then B, C, D and E, before row 1
			// begins.
			for (var i = 0; i < fsl.category_A.Length; i ++) {
				// Fewer than 70 pieces makes indexing throw, a non-numeric piece makes int.Parse
				// throw, and pieces past the 70th are ignored.
				fsl.category_A [i][0] = int.Parse (splits [j ++]);
				fsl.category_A [i][1] = int.Parse (splits [j ++]);
				
				fsl.category_B [i][0] = int.Parse (splits [j ++]);
				fsl.category_B [i][1] = int.Parse (splits [j ++]);
				
				fsl.category_C [i][0] = int.Parse (splits [j ++]);
				fsl.category_C [i][1] = int.Parse (splits [j ++]);
				
				fsl.category_D [i][0] = int.Parse (splits [j ++]);
				fsl.category_D [i][1] = int.Parse (splits [j ++]);
				
				fsl.category_E [i][0] = int.Parse (splits [j ++]);
				fsl.category_E [i][1] = int.Parse (splits [j ++]);
			}
			
			return fsl;
		}
	}
}
