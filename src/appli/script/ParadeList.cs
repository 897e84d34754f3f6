// line: type,paradeTime
using mySystem.io;
using mySystem.ui;

namespace appli.script
{
	/**
	 * パレード（お祭り）の定義。開催中はコピーを FieldMapManager が持ち、残り週を減らす
	 */
	public class ParadeList
	{
		public int type;			// 種類（客の来かたが変わる）
		public int paradeTime;		// 残り週

		/// <summary>
		/// Takes only the first two comma-separated values, and anything after them is not read.
		/// </summary>
		public static ParadeList load(string text)
		{
			ParadeList list = new ParadeList();
			string[] data = MyCanvas.split(text, ",");
			int i = 0;
			list.type = int.Parse(data[i++]);
			list.paradeTime = int.Parse(data[i++]);
			return list;
		}

		/// <summary>
		/// Returns a separate instance, so lowering paradeTime on the copy leaves this definition's
		/// value unchanged.
		/// </summary>
		public ParadeList getCopy()
		{
			ParadeList list = new ParadeList();
			list.type = type;
			list.paradeTime = paradeTime;
			return list;
		}

		/// <summary>
		/// Writes type and then paradeTime. load(DataInputStream) reads them back in the same
		/// order, so the two methods must change together.
		/// </summary>
		public void save(DataOutputStream output)
		{
			MyConnection.writeIntToSp(output, type);
			MyConnection.writeIntToSp(output, paradeTime);
		}

		public static ParadeList load(DataInputStream input)
		{
			ParadeList list = new ParadeList();
			list.type = MyConnection.readIntFromSp(input);
			list.paradeTime = MyConnection.readIntFromSp(input);
			return list;
		}
	}
}
