/*
 * Holds one card's definition, parsed from a comma-separated record by the static load; the
 * instance save and load methods persist only shopHaveNum, so load(DataInputStream) restores no
 * other field.
 */
namespace appli.script
{


	using DataInputStream = mySystem.io.DataInputStream;
	using DataOutputStream = mySystem.io.DataOutputStream;
	using MyConnection = mySystem.io.MyConnection;
	using MyCanvas = mySystem.ui.MyCanvas;

	public class CardList
	{
		public static readonly int TYPE_CHANGE = 0;
		public static readonly int TYPE_CONNECT = 1;
		public static readonly int TYPE_UN_CONNECT = 2;
		public static readonly int TYPE_DESTROY = 3;


		public int ID;
		public int defType;
		public string name;
		public int changeAfter;
		public int fishingAreaType;
		public int firstHaveNum;
		public int cardRank;
		public string explain;
		public int price;
		public int shopHaveNum;

		public int[] addPoints_;


		/// <summary>
		/// Reads twelve fields in fixed order: defType, name, changeAfter, fishingAreaType,
		/// firstHaveNum, cardRank, explain, price, shopHaveNum, then three ints into addPoints_. A
		/// non-integer field makes int.Parse throw, and trailing extra fields are ignored.
		/// </summary>
		public static CardList load(string text, int ID)
		{
			CardList list = new CardList();
			list.ID = ID;
			string[] tmp = MyCanvas.split(text, ",");

			int cnt = 0;
			list.defType = int.Parse(tmp[cnt++]);
			// A fixed suffix is appended, so the record holds only the stem of the name.
			list.name = tmp[cnt++] + "卡片";
			list.changeAfter = int.Parse(tmp[cnt++]);
			list.fishingAreaType = int.Parse(tmp[cnt++]);
			list.firstHaveNum = int.Parse(tmp[cnt++]);
			list.cardRank = int.Parse(tmp[cnt++]);
			list.explain = tmp[cnt++];
			list.price = int.Parse(tmp[cnt++]);
			list.shopHaveNum = int.Parse(tmp[cnt++]);

			int[] add = new int[3];
			for (int i = 0; i < add.Length; i++)
			{
				add[i] = int.Parse(tmp[cnt++]);
			}
			list.addPoints_ = add;
			return list;
		}

		public void save(DataOutputStream output)
		{
			MyConnection.writeIntToSp(output, shopHaveNum);
		}

		public void load(DataInputStream input)
		{
			shopHaveNum = MyConnection.readIntFromSp(input);
		}
	}
}
