/*
 * Turns rows of item text into per-category item tables. load splits each row, reads the category
 * and the name, and fills the per-level experience and skill-point arrays. It collects the items
 * in one list per category and copies those lists into a jagged array indexed by category, keeping
 * input order within each category.
 */
namespace appli.obj{
    using mySystem.ui;

    using System.Collections.Generic;

    public class Item
    {
        public static readonly int HAVE = 0;
        public static readonly int EXP = 1;
        public static readonly int MAX_LV = 5;
        public static readonly int TYPE_LURE = 0;
        public static readonly int TYPE_ROD = 1;
        public static readonly int TYPE_REEL = 2;
        public static readonly int TYPE_LINE = 3;
        public static readonly int TYPE_ALL_NUM = 4;

        public static readonly int LURE_DRAW_TYPE_FISH_1 = 0;
        public static readonly int LURE_DRAW_TYPE_FROG = 1;
        public static readonly int LURE_DRAW_TYPE_FISH_2 = 2;
        public static readonly int LURE_DRAW_TYPE_WORM = 3;
        public static readonly int[][][] itemLuredrawInfo = new int[][][]{
            new int[][]{
                new int[]{0,0,13,7},
                new int[]{14,0,12,7},
                new int[]{27,0,13,7},
                new int[]{41,0,11,8}
            },
            new int[][]{
                new int[]{0,8,12,9},
                new int[]{12,8,13,9},
                new int[]{25,7,15,10},
                new int[]{40,8,13,9}
            },

            new int[][]{
                new int[]{0,18,14,7},
                new int[]{14,18,14,7},
                new int[]{28,18,14,7},
                new int[]{42,18,14,7}
            },

            new int[][]{
                new int[]{0,25,14,10},
                new int[]{16,25,14,10},
                new int[]{31,25,14,10},
                new int[]{46,25,14,10}
            }
		};



        public int type;
        public int ID;
        public bool soldOut;
        public int price;
        public string name = string.Empty;
        public string explainString = string.Empty;
        /// <summary>
        /// Both arrays hold one slot per level, MAX_LV (5) long; load fills every slot.
        /// </summary>
        public int[] nextLvExp = new int[MAX_LV];
        public int[] addSkilPoint = new int[MAX_LV];

        public Item() { }

        /// <summary>
        /// Sets only category, price and name; load does not call it, so loaded items keep price 0.
        /// </summary>
        public void setDefState(int type, int price, string name)
        {
            this.type = type;
            this.price = price;
            this.name = name;
        }

		/// <summary>
		/// Each row needs 2 + 2 * MAX_LV = 12 fields: category, name, then five pairs. A category
		/// outside 0 to TYPE_ALL_NUM - 1, a short row or a non-numeric field throws; empty data
		/// gives four empty arrays.
		/// </summary>
		public static Item[][] load(string[] data){
			List<object>[] list = new List<object>[TYPE_ALL_NUM];
			for(int i=0;i<list.Length;i++){
				list[i] =  new List<object>();
			}
			for(int i=0;i<data.Length;i++){
				string[] param = MyCanvas.split(data[i],",");
				int index = 0;
				Item item = new Item();
				int itemType = int.Parse(param[index++]);
				item.name = param[index++];
			    // The pairs are interleaved: fields 2 and 3 are level 0, fields 4 and 5 are level
			    // 1, up to fields 10 and 11 for level 4.
			    for (int lv = 0; lv < Item.MAX_LV; lv++) {
			        item.nextLvExp[lv] = int.Parse(param[index++]);
			        item.addSkilPoint[lv] = int.Parse(param[index++]);
			    }
				list[itemType].Add(item);
			}
			Item[][] result = new Item[list.Length][];
			for(int i=0;i<result.Length;i++){
				result[i] = new Item[list[i].Count];
			    for (int j = 0; j < result[i].Length; j++ ) {
					result[i][j] = (Item)list[i][j];
			    }
			}
			return result;
	    }
    }
}
