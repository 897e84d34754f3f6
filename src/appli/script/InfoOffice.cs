/*
 * Holds one info office definition, built either as a placeholder by the constructor or from one
 * row of text by load.
 */
namespace appli.script{
	using mySystem.ui;
    public class InfoOffice
    {
        /// <summary>
        /// No initializer, so 0, the first of the three slots in a script row.
        /// </summary>
        public static readonly int COMMAND_TYPE;
        public static readonly int COMMAND_NAME = 1;
        public static readonly int COMMAND_NUM = 2;

        public static readonly int SCR_TYPE_NONE = -1;
        public static readonly int SCR_TYPE_HARVEST = 1;
        public static readonly int SCR_TYPE_FISH = 2;
        public static readonly int ERR_NUM = -1;
        public string name = string.Empty;
        public int[][] script;
        public int price;
        public int cost;
        public int addParamNature;
        public int addParamSightseeing;
        public int addPramaPopular;
        public string expText = string.Empty;
        public int[][] cameGuest;

        public int addPanelType = -1;
        public int addPriceRate = -1;


        //簡易型
        public InfoOffice()
        {
            // The placeholder holds one script row and one guest row with every slot -1, so row 0
            // of each array exists before load or any caller fills it.
            this.script = new int[1][];
            this.script[0] = new int[3];
            this.script[0][COMMAND_TYPE] = InfoOffice.ERR_NUM;
            this.script[0][COMMAND_NAME] = InfoOffice.ERR_NUM;
            this.script[0][COMMAND_NUM] = InfoOffice.ERR_NUM;
            cameGuest = new int[1][];
            cameGuest[0] = new int[3];
            cameGuest[0][0] = -1;
            cameGuest[0][1] = -1;
            cameGuest[0][2] = -1;

            addPanelType = -1;
            addPriceRate = -1;
        }
		
		/// <summary>
		/// Row layout: name, script count n, n triples, price, cost, the three add-parameter ints,
		/// expText, guest count k, k triples, addPanelType, addPriceRate; with n = k = 0 that is 11
		/// fields. load starts from the placeholder but replaces both arrays, and a short or
		/// non-numeric row throws.
		/// </summary>
		public static InfoOffice load(string text){
			InfoOffice list = new InfoOffice();
			string[] data = MyCanvas.split(text,",");
			int i =0;
			list.name = data[i++];
			list.script = new int[int.Parse(data[i++])][];
			for(int j=0;j<list.script.Length;j++){
				list.script[j] = new int[3];
				list.script[j][COMMAND_TYPE] = int.Parse(data[i++]);
				list.script[j][COMMAND_NAME] = int.Parse(data[i++]);
				list.script[j][COMMAND_NUM] = int.Parse(data[i++]);
			}
			list.price = int.Parse(data[i++]);
			list.cost = int.Parse(data[i++]);
			list.addParamNature = int.Parse(data[i++]);
			list.addParamSightseeing = int.Parse(data[i++]);
			list.addPramaPopular = int.Parse(data[i++]);
			list.expText = data[i++];
			list.cameGuest = new int[int.Parse(data[i++])][];
			for(int j=0;j<list.cameGuest.Length;j++){
				list.cameGuest[j] = new int[3];
				list.cameGuest[j][0] = int.Parse(data[i++]);
				list.cameGuest[j][1] = int.Parse(data[i++]);
				list.cameGuest[j][2] = int.Parse(data[i++]);
			}
            // These two trail the guest rows, so a wrong guest count shifts them.
            list.addPanelType = int.Parse(data[i++]);
            list.addPriceRate = int.Parse(data[i++]);
			return list;
		}
    }
}
