/*
 * Builds one tour definition from one row of text, reading counted groups of ints by position.
 */
namespace appli.script{
	using mySystem.io;
    using mySystem.ui;


	public class TourList {
		
        /// <summary>
        /// No initializer, so 0, the first slot of each find-script triple.
        /// </summary>
        public static readonly int FIND_SCRIPT_COMMAND;
        public static readonly int FIND_SCRIPT_NAME = 1;
        public static readonly int FIND_SCRIPT_PARAM = 2;
        public string name;
        public int[][] findScript;
        public int[] openPanel;
        public int[][] openScript;
        public int guestPrice;
        public int openPrice;
        public int addNature;
        public int addSightseeing;
        public int addPopular;
        public int[][] cameGuest;
        public string guestPopular;

		public TourList () {
		}

		/// <summary>
		/// Row layout: name, find count n, n triples, panel count p, p ints, open count q, q pairs,
		/// guestPrice, openPrice, three add values, guest count k, k triples, guestPopular; with
		/// all counts 0 that is 11 fields. guestPopular is kept as text, not parsed.
		/// </summary>
		public static TourList load(string text){
			TourList list = new TourList();
			string[] data = MyCanvas.split(text,",");
			int i =0;
			list.name = data[i++];
			list.findScript = new int[int.Parse(data[i++])][];
			for(int j=0;j<list.findScript.Length;j++){
				list.findScript[j] = new int[3];
				list.findScript[j][FIND_SCRIPT_COMMAND] = int.Parse(data[i++]);
				list.findScript[j][FIND_SCRIPT_NAME] = int.Parse(data[i++]);
				list.findScript[j][FIND_SCRIPT_PARAM] = int.Parse(data[i++]);
			}
			list.openPanel = new int[int.Parse(data[i++])];
			for(int j=0;j<list.openPanel.Length;j++){
				list.openPanel[j] = int.Parse(data[i++]);
			}
			// Open-script rows have two slots, unlike the three-slot find and guest rows.
			list.openScript = new int[int.Parse(data[i++])][];
			for(int j=0;j<list.openScript.Length;j++){
				list.openScript[j] = new int[2];
				list.openScript[j][0] = int.Parse(data[i++]);
				list.openScript[j][1] = int.Parse(data[i++]);
			}
			list.guestPrice = int.Parse(data[i++]);
			list.openPrice = int.Parse(data[i++]);
			list.addNature = int.Parse(data[i++]);
			list.addSightseeing = int.Parse(data[i++]);
			list.addPopular = int.Parse(data[i++]);
			list.cameGuest = new int[int.Parse(data[i++])][];
			for(int j=0;j<list.cameGuest.Length;j++){
				list.cameGuest[j] = new int[3];
				list.cameGuest[j][0] = int.Parse(data[i++]);
				list.cameGuest[j][1] = int.Parse(data[i++]);
				list.cameGuest[j][2] = int.Parse(data[i++]);
			}
			// A short row throws here or earlier; extra fields after guestPopular are ignored.
			list.guestPopular = data[i++];
			return list;
		}
	}
}
