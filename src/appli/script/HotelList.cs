/*
 * Builds one hotel definition from one row of text, reading its fields by position.
 */
namespace appli.script{
    using mySystem.io;
	using mySystem.ui;

	public class HotelList {
        public string name = string.Empty;
        public int hotelType;
        public int checkLv = -1;

        public static readonly int SCR_TYPE_NONE;
        public static readonly int SCR_TYPE_FISH = 1;
        public static readonly int SCR_TYPE_CONNECT = 2;
        public static readonly int SCR_TYPE_HARVEST = 3;

        /// <summary>
        /// No initializer, so 0: the first slot of each three-int script row. SCR_TYPE_NONE is 0
        /// the same way.
        /// </summary>
        public static readonly int CHECK_SCR_TYPE;
        public static readonly int CHECK_EFFECT_TYPE = 1;
        public static readonly int CHECK_EFFECT_NUM = 2;
        public int[][] script;
        public int price;
        public int cost;
        public int[] likeHumans = new int[4];

        public string expText = string.Empty;

        public static int[][][] guestDefRatio;

		public HotelList () {
			
		}

		/// <summary>
		/// Row layout: name, hotelType, checkLv, script count n, n triples, price, cost, like count
		/// m, m ints, expText; with n = m = 0 that is 8 fields. A short row throws and extra fields
		/// are ignored; guestDefRatio is not set here.
		/// </summary>
		public static HotelList load(string text){
			HotelList list = new HotelList();
			string[] data = MyCanvas.split(text,",");
			int i =0;
			list.name = data[i++];
			list.hotelType = int.Parse(data[i++]);
			list.checkLv = int.Parse(data[i++]);
			list.script = new int[int.Parse(data[i++])][];
			for(int j=0;j<list.script.Length;j++){
				list.script[j] = new int[3];
				list.script[j][CHECK_SCR_TYPE] = int.Parse(data[i++]);
				list.script[j][CHECK_EFFECT_TYPE] = int.Parse(data[i++]);
				list.script[j][CHECK_EFFECT_NUM] = int.Parse(data[i++]);
			}
			list.price = int.Parse(data[i++]);
			list.cost = int.Parse(data[i++]);
			list.likeHumans = new int[int.Parse(data[i++])];
			for(int j=0;j<list.likeHumans.Length;j++){
				list.likeHumans[j]=int.Parse(data[i++]);
			}
			list.expText = data[i++];
			return list;
		}



	}
}
